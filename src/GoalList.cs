/*
 * Builds a scrolling panel with one row per goal held by the goal manager, and refreshes those
 * rows each time the panel is shown. Rows are spawned from a pool only once, guarded by hasSetup.
 * Each goal keeps a link to its row, so OnShow can update obtained marks, descriptions and
 * progress text without rebuilding the list.
 */
using UnityEngine;
using PathologicalGames;
using UnityEngine.SceneManagement;

public class GoalList : NorvitiaPanel
{
	public const float LIST_OFFSET = 6f;
	public const float ITEM_HEIGHT = 120f;
	public tk2dUIScrollbar Scrollbar;
	public Transform PrefabGoalItem;
	public Transform TransformListParent;
	public tk2dUIScrollableArea ScrollableArea;
	public BoxCollider ColliderScrollableArea;
	public bool hasSetup;
	public GameObject GoButtonLeaderBoards;
	public ScrollHelperBehavior ScrollHelper;
	public tk2dTextMesh LabelStars;

	public override Transform GetPanelTransform ()
	{
		return SceneMain.Instance.TransformPanelMainGoals;
	}

	public override NorvitiaPanel.PANEL_TYPE GetPanelType ()
	{
		return NorvitiaPanel.PANEL_TYPE.MAIN;
	}

	public override bool HasAds ()
	{
		return false;
	}
	
	private void Start ()
	{
		this.Setup ();
	}
	
	/// <summary>
	/// Runs at most once, from Start or OnShow, whichever comes first. Rows stack downward from y =
	/// 0 in steps of ITEM_HEIGHT. The custom photo goal gets a row only when KulKar is set. Row
	/// names keep the list index, so skipping a goal leaves a gap, e.g. Item-000 then Item-002.
	/// </summary>
	private void Setup ()
	{
		if (this.hasSetup) {
			return;
		}
		SpawnPool thePool = PoolManager.Pools ["PoolMain"];
		float rowY = 0f;
		for (int i = 0; i < Globals.goalManager.ListGoals.Count; i++) {
			Goal goal = Globals.goalManager.ListGoals [i];
			if (goal != Globals.goalManager.GoalCustomPhoto || Globals.options.KulKar) {
				Transform t = thePool.Spawn (this.PrefabGoalItem);
				t.parent = this.TransformListParent;
				t.name = "Item-" + i.ToString ().PadLeft (3, '0');
				t.localPosition = new Vector3 (0f, rowY, 0f);
				GoalItem goalItem = t.GetComponent <GoalItem> ();
				goal.GoalItem = goalItem;
				goalItem.LabelGoalDescription.text = goal.Description;
				// maxChars is set to the text length before Commit so the whole string is drawn.
				goalItem.LabelGoalDescription.maxChars = goalItem.LabelGoalDescription.text.Length;
				goalItem.LabelGoalDescription.Commit ();
				goalItem.LabelGoalReward.text = Globals.textManager.GetText ("reward", " ") + goal.StarReward.ToString ();
				goalItem.LabelGoalReward.maxChars = goalItem.LabelGoalReward.text.Length;
				goalItem.LabelGoalReward.Commit ();
				rowY -= ITEM_HEIGHT;
			}
		}
		// Content length counts every goal in the list plus one, whether or not it got a row. For
		// example, 20 goals give 120 × 21 + 47 = 2567.
		ScrollableArea.ContentLength = ITEM_HEIGHT * (float)(Globals.goalManager.ListGoals.Count + 1) + 47f;
		ScrollableArea.VisibleAreaLength = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height - LIST_OFFSET;
		Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 35f / ScrollableArea.ContentLength;
		this.hasSetup = true;
	}

	public override void OnShow ()
	{
		tk2dUIScrollableArea.ActiveSwipeList = null;
		this.Setup ();
		this.LabelStars.text = Globals.options.StarsCount.ToString ();
		this.LabelStars.Commit ();
		for (int i = 0; i < Globals.goalManager.ListGoals.Count; i++) {
			Goal goal = Globals.goalManager.ListGoals [i];
			// Goals that got no row in Setup are skipped. Unlike Setup, this uses GetDescription,
			// so the goal values are filled in. Progress reads like "x / 100" from GetGoalProgress
			// against GoalValue, or is blanked when ShowProgress is false.
			if (goal.GoalItem != null) {
				goal.GoalItem.SpriteObtained.gameObject.SetActive (goal.Obtained);
				goal.GoalItem.LabelGoalDescription.text = goal.GetDescription ();
				goal.GoalItem.LabelGoalDescription.maxChars = goal.GoalItem.LabelGoalDescription.text.Length;
				goal.GoalItem.LabelGoalDescription.Commit ();
				if (!goal.ShowProgress) {
					goal.GoalItem.LabelGoalProgress.text = "";
				} else {
					goal.GoalItem.LabelGoalProgress.text = Globals.textManager.GetText ("progress", " ") + goal.GetGoalProgress ().ToString () + " / " + goal.GoalValue.ToString ();
				}
				goal.GoalItem.LabelGoalProgress.maxChars = goal.GoalItem.LabelGoalProgress.text.Length;
				goal.GoalItem.LabelGoalProgress.Commit ();
			}
		}
		this.GoButtonLeaderBoards.SetActive (KxGameSocial.Instance.HasGameCenter ());
		this.ScrollHelper.FadeInScrollbar (1.5f);
	}

	private void OnScroll ()
	{
		this.ScrollHelper.FadeInScrollbar (1.5f);
	}
	
	public void ButtonLeaderboards ()
	{
	}
}
