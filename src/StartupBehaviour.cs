using UnityEngine;

/// <summary>
/// The start screen, shown whenever no puzzle is playing and no other main panel is open. Play
/// opens the puzzles; on the first launch the tutorial message waits here for that touch, and Play
/// starts the tutorial puzzle instead.
/// </summary>
public class StartupBehaviour : NorvitiaPanel
{
	public const int TUTORIAL_PUZZLE_SIZE = 3;

	public tk2dTextMesh LabelTutorialMessage;
	public tk2dTextMesh LabelButtonPlay;

	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMainStartup;
	}

	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.MAIN;
	}

	public override void OnShow()
	{
		Setup();
	}

	/// <summary>
	/// Texts in the current language, and the tutorial message while it waits for its touch.
	/// </summary>
	public void Setup()
	{
		SetLabel(LabelButtonPlay, Globals.textManager.GetText("PLAY PUZZLE", ""));
		SetLabel(LabelTutorialMessage, Globals.textManager.GetText("TUTORIAL START", ""));

		LabelTutorialMessage.gameObject.SetActive(SceneMain.Instance.TheTutorial.TutorialTouchMessage);
	}

	public void ShowTutorialMessage()
	{
		SceneMain.Instance.TheTutorial.TutorialTouchMessage = true;

		SetLabel(LabelTutorialMessage, Globals.textManager.GetText("TUTORIAL START", ""));
		LabelTutorialMessage.gameObject.SetActive(true);
	}

	private void SetLabel(tk2dTextMesh label, string text)
	{
		label.text = text;
		label.maxChars = text.Length;
		label.Commit();
	}

	public void ButtonPlay()
	{
		if (SceneMain.Instance.TheTutorial.TutorialTouchMessage)
		{
			StartTutorialPuzzle();
		}
		else
		{
			SceneMain.Instance.ButtonPuzzles();
		}
	}

	/// <summary>
	/// The tutorial puzzle: small, without rotation, started as FinishedMenuBehaviour.ButtonNext
	/// starts a puzzle. As an item of the tutorial group its picture is
	/// puzzles/tutorial/tutorial(-2x).jpg, which PackDownloadManager finds among the bundled
	/// resources. TutorialPlayMessage tells the puzzle to show the tutorial's playing message.
	/// </summary>
	private void StartTutorialPuzzle()
	{
		SceneMain.Instance.TheTutorial.TutorialTouchMessage = false;
		SceneMain.Instance.TheTutorial.TutorialPlayMessage = true;
		LabelTutorialMessage.gameObject.SetActive(false);

		PacksBehaviour packs = SceneMain.Instance.ThePacksBehaviour;
		packs.TutorialPackDataItem.Parent = packs.TutorialPackDataGroup;
		packs.TutorialPackDataItem.ParentFolder = packs.TutorialPackDataGroup.ID;
		packs.CurrentPackDataGroup = null;
		packs.CurrentPackDataItem = packs.TutorialPackDataItem;

		Globals.options.LastUsedPuzzleSize = TUTORIAL_PUZZLE_SIZE;
		Globals.options.LastUsedRotation = false;
		packs.SetPuzzleOptions();
		packs.DownloadTextureMain();
		packs.StartLoadingGame(true);
	}
}
