using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using State = Puzzle.PUZZLE_STATE;

// Playing puzzles from the start command: choosing, the board, the tools, progress, the finished bar
// and the tutorial. Pictures come from the stand-in asset host (stubs/cdn) or the bundled tutorial.
public class PuzzleTests
{
    static readonly int Port = new CdnServer().Start();
    static Puzzle Board => SceneMain.Instance.ThePuzzle;
    static PacksBehaviour Packs => SceneMain.Instance.ThePacksBehaviour;

    // A start on a new save (or the same one again); the feed's update notice is waited for and closed.
    static void Start(bool newSave = true)
    {
        if (newSave) Environment.SetEnvironmentVariable("JIGSAW_DATA", Path.Combine(Path.GetTempPath(), "jigsaw-puzzle-" + Guid.NewGuid().ToString("N")));
        Environment.SetEnvironmentVariable("JIGSAW_HOST_MAP", "*=http://127.0.0.1:" + Port);
        Game.Start();
        if (!newSave) return;
        Until(() => Game.Show().Contains("A new version of the game is available."));
        Do("press MessageBoxBehaviour.Button1");
    }

    static void Until(Func<bool> done)
    {
        for (int i = 0; i < 300 && !done(); i++) { Game.Command("wait 0.1"); Thread.Sleep(5); }
        Assert.True(done());
    }

    static void Do(string command) => Assert.Equal("", Game.Command(command));

    // The board built (the loading panel gone) and still.
    static void Loaded() => Until(() => !SceneMain.Instance.TheLoadingGameBehaviour.IsActive && Board.PuzzleState == State.PLAYING && Settled());

    static bool Settled() => Board.PuzzleState != State.NONE && !Board.scatteringPieces && Board.ListRotation.Count == 0 && Board.ArrayPieces.Cast<PuzzlePiece>().All(p => p.TweenFly == null);

    // The options of a pack's puzzle, opened by a tap on its tile.
    static void Choose(string pack, int index)
    {
        if (Packs.PanelState != NorvitiaPanel.PANEL_STATE.SHOWING) Do("press GameMenuBehaviour.ButtonPuzzles");
        PackDataGroup group = Packs.FindItemInAnyPackDataGroupList(pack);
        Packs.ShowList(group);
        group.ListChildren[index].ThePackBase.UiItem.SimulateClick();
    }

    static void Play(int size, bool rotation = false)
    {
        while (Packs.GetPuzzleSize() > size) Do("press PacksBehaviour.ButtonPiecesMinus");
        if (Packs.ToggleRotate.IsOn != rotation) { Packs.ToggleRotate.IsOn = rotation; Do("press PacksBehaviour.OnToggleRotation"); }
        Do("press PacksBehaviour.ButtonPlay");
        Loaded();
    }

    static Vector3 Middle(PuzzlePiece p) => p.transform.TransformPoint(p.SpritePiece.CurrentSprite.boundsData[0]);

    // A piece turned to 0 by taps, then dragged from its middle to the middle of its place.
    static void Place(PuzzlePiece p)
    {
        for (int i = 0; i < 4 && p.Rotation != 0; i++) Do(FormattableString.Invariant($"tap {Middle(p).x} {Middle(p).y}"));
        Vector3 to = Board.TransformPieces.TransformPoint(p.OriginalPosition + p.SpritePiece.CurrentSprite.boundsData[0]);
        Do(FormattableString.Invariant($"drag {Middle(p).x} {Middle(p).y} {to.x} {to.y}"));
    }

    static void Solve()
    {
        foreach (PuzzlePiece p in Board.ArrayPieces) if (!p.IsLocked) Place(p);
        Until(() => Board.TweenFinishedFade == null);
    }

    [Fact]
    public void ChooseAPuzzleAndContinueOrStartNew()
    {
        Start();
        Choose("sample", 0);
        Assert.True(Packs.LabelDescription.gameObject.activeSelf);
        Assert.Equal("25", Packs.LabelNumPieces.text);
        Do("press PacksBehaviour.ButtonPiecesMinus");
        Assert.Equal("16", Packs.LabelNumPieces.text);
        Assert.Equal(new[] { "star-list-on", "star-list-off", "star-list-off" }, Packs.SpriteStars.Select(s => s.CurrentSprite.name));
        Do("press PacksBehaviour.ButtonPiecesPlus");
        Do("press PacksBehaviour.ButtonPiecesPlus");
        Do("press PacksBehaviour.ButtonPiecesPlus");
        Assert.Equal("64", Packs.LabelNumPieces.text);
        Assert.Equal(new[] { "star-list-on", "star-list-on", "star-list-on" }, Packs.SpriteStars.Select(s => s.CurrentSprite.name));
        Play(8, true);
        Assert.Equal((8, true, "sample-001"), (Board.puzzleWidth, Board.rotationEnabled, Board.CurrentPackDataItem.ID));
        Assert.Contains(Board.ArrayPieces.Cast<PuzzlePiece>(), p => p.Rotation != 0);
        Assert.Equal("sample-001|", Globals.options.InProgress);
        Vector3 before = Board.ArrayPieces[3, 3].transform.localPosition;
        // the same puzzle again asks to continue or start new
        Choose("sample", 0);
        Do("press PacksBehaviour.ButtonPlay");
        Assert.Contains("Continue", Game.Show());
        Do("press MessageBoxBehaviour.Button1");
        Loaded();
        Assert.Equal(before, Board.ArrayPieces[3, 3].transform.localPosition);
        Choose("sample", 0);
        Do("press PacksBehaviour.ButtonPlay");
        Do("press MessageBoxBehaviour.Button2");
        Loaded();
        Assert.NotEqual(before, Board.ArrayPieces[3, 3].transform.localPosition);
    }

    [Fact]
    public void PlayToTheFinishWithStarsGoalsAndSave()
    {
        Start();
        Globals.options.ShowTime = true;
        Choose("sample", 1);
        Play(4);
        Assert.Equal(16, Board.TransformPieces.GetComponentsInChildren<PuzzlePiece>().Length);
        PuzzlePiece corner = Board.ArrayPieces[0, 0];
        Assert.Equal("Standard-" + corner.GetPieceTypeString(), corner.SpritePiece.CurrentSprite.name);
        Assert.StartsWith("ww", corner.GetPieceTypeString());
        Assert.Equal(Board.ArrayPieces[1, 0].SideLeft == PuzzlePiece.SIDE_TYPE.ARM ? PuzzlePiece.SIDE_TYPE.HOLE : PuzzlePiece.SIDE_TYPE.ARM, corner.SideRight);
        Assert.Matches("^00:0[0-9]$", SceneMain.Instance.TextTime.text);
        // a neighbour dropped where it belongs joins the piece, and the two move as one
        PuzzlePiece a = Board.ArrayPieces[1, 1], b = Board.ArrayPieces[2, 1];
        Do(FormattableString.Invariant($"drag {Middle(a).x} {Middle(a).y} -50 -280"));
        Vector3 to = a.transform.TransformPoint(b.OriginalPosition - a.OriginalPosition + b.SpritePiece.CurrentSprite.boundsData[0]);
        Do(FormattableString.Invariant($"drag {Middle(b).x} {Middle(b).y} {to.x + 5} {to.y - 5}"));
        Assert.Same(Board.FindConnectionsItem(a), Board.FindConnectionsItem(b));
        Place(a);
        Assert.True(a.IsLocked && b.IsLocked && b.transform.localPosition.x == b.OriginalPosition.x);
        Solve();
        Assert.Equal(State.FINISHED, Board.PuzzleState);
        Assert.Equal(NorvitiaPanel.PANEL_STATE.SHOWING, SceneMain.Instance.TheFinishedMenuBehaviour.PanelState);
        Assert.StartsWith("Time: 00:", SceneMain.Instance.TheFinishedMenuBehaviour.LabelTime.text);
        PackDataItem item = Packs.FindItemInAnyPackDataGroupList("sample").ListChildren[1] as PackDataItem;
        Assert.Equal(new[] { true, false, false }, item.CompletedStars);
        Assert.Equal(100, NorvitiaSave.GetInt("s.p.sample-002", -1));
        Assert.Equal("", Globals.options.InProgress);
        Assert.Equal(1, Globals.goalManager.NumCompletedPuzzles4x4);
        Until(() => SceneMain.Instance.ThePopupMessageBehaviour.LabelMessage.text.StartsWith("Goal completed: Complete a puzzle with 16 pieces."));
        Until(() => SceneMain.Instance.ThePopupMessageBehaviour.ListQueuedMessages.Count == 0);
        Assert.Equal(1 + Globals.goalManager.ListGoals.Where(g => g.Obtained).Sum(g => g.StarReward), Globals.options.StarsCount);
        Assert.False(Board.ArrayPieces[0, 0].gameObject.activeSelf);
        Assert.True(Board.SpritePreview.gameObject.activeInHierarchy);
    }

    [Fact]
    public void TheMenuTools()
    {
        Start();
        Choose("sample", 2);
        Play(3);
        Do("press SceneMain.ButtonPuzzleMenu");
        PuzzleMenuBehaviour menu = SceneMain.Instance.ThePuzzleMenuBehaviour;
        Assert.True(menu.GoLabelTutorialShowEdges.activeInHierarchy);
        Do("press PuzzleMenuBehaviour.ButtonShowEdges");
        Assert.True(Globals.options.TutorialPuzzleMenuShown);
        Assert.False(menu.GoLabelTutorialShowEdges.activeSelf);
        Assert.False(Board.ArrayPieces[1, 1].gameObject.activeSelf);
        Assert.True(Board.ArrayPieces[0, 1].gameObject.activeSelf);
        Do("press PuzzleMenuBehaviour.ButtonShowEdges");
        Assert.True(Board.ArrayPieces[1, 1].gameObject.activeSelf);
        Do("press PuzzleMenuBehaviour.ButtonFullPreview");
        Assert.True(Board.SpriteFullPreview.gameObject.activeInHierarchy);
        Do("press PuzzleMenuBehaviour.ButtonFullPreview");
        Assert.False(Board.SpriteFullPreview.gameObject.activeInHierarchy);
        Do("press PuzzleMenuBehaviour.ButtonPreviewWindow");
        Assert.True(Board.TransformSmallPreview.gameObject.activeInHierarchy);
        Vector3[] before = Board.ArrayPieces.Cast<PuzzlePiece>().Select(p => p.transform.localPosition).ToArray();
        Do("press PuzzleMenuBehaviour.ButtonMovePieces");
        Until(Settled);
        Assert.NotEqual(before, Board.ArrayPieces.Cast<PuzzlePiece>().Select(p => p.transform.localPosition).ToArray());
        Do("press PuzzleMenuBehaviour.ButtonPause");
        Assert.False(Board.TransformPieces.gameObject.activeInHierarchy);
        Assert.Equal("Paused", Board.LabelPaused.text);
        Do("press PuzzleMenuBehaviour.ButtonPause");
        Do("press PuzzleMenuBehaviour.ButtonLock");
        PuzzlePiece piece = Board.ArrayPieces[1, 1];
        Vector3 at = piece.transform.localPosition;
        Do(FormattableString.Invariant($"drag {Middle(piece).x} {Middle(piece).y} 0 0"));
        Assert.Equal(at, piece.transform.localPosition);
        Do("press PuzzleMenuBehaviour.ButtonLock");
        Do(FormattableString.Invariant($"drag {Middle(piece).x} {Middle(piece).y} 0 0"));
        Assert.NotEqual(at, piece.transform.localPosition);
    }

    [Fact]
    public void ProgressIsSavedContinuedAfterARestartAndDeleted()
    {
        Start();
        Choose("sample", 3);
        Play(3);
        Choose("sample", 4);
        Play(3, true);
        Place(Board.ArrayPieces[0, 0]);
        string pieces = NorvitiaSave.GetString("s.s.sample-005.pieces", "");
        Assert.Contains(",0,1;", pieces);
        Assert.Equal("sample-004|sample-005|", Globals.options.InProgress);
        Game.Quit();
        Start(false);
        Loaded();
        Assert.Equal(("sample-005", true), (Board.CurrentPackDataItem.ID, Board.rotationEnabled));
        Assert.True(Board.ArrayPieces[0, 0].IsLocked);
        Assert.Equal(pieces, NorvitiaSave.GetString("s.s.sample-005.pieces", ""));
        Do("key Space"); // Menu or Space opens the puzzle menu
        Assert.Equal(NorvitiaPanel.PANEL_STATE.SHOWING, SceneMain.Instance.ThePuzzleMenuBehaviour.PanelState);
        // the progress list: one deleted, then all
        Do("press GameMenuBehaviour.ButtonPuzzles");
        Packs.ShowList(Packs.ProgressPackDataGroup);
        Assert.Equal(new[] { "sample-004", "sample-005" }, Packs.ProgressPackDataGroup.ListChildren.Select(i => i.ID));
        ((PackItem)Packs.ProgressPackDataGroup.ListChildren[0].ThePackBase).ButtonDelete();
        Do("press MessageBoxBehaviour.Button1");
        Assert.Equal("sample-005|", Globals.options.InProgress);
        Assert.Equal("", NorvitiaSave.GetString("s.s.sample-004.pieces", ""));
        Do("press PackProgressHeader.ButtonDeleteAll");
        Do("press MessageBoxBehaviour.Button1");
        Assert.Equal("", Globals.options.InProgress);
    }

    [Fact]
    public void TheFinishedBarsNextPuzzleAndBackToPuzzles()
    {
        Start();
        Choose("sample", 17);
        Play(2);
        Solve();
        Do("press FinishedMenuBehaviour.ButtonNext");
        Assert.Equal(NorvitiaPanel.PANEL_STATE.SHOWING, Packs.PanelState); // the last of the pack: back to the puzzles
        Choose("sample", 16);
        Play(2);
        Solve();
        Do("press FinishedMenuBehaviour.ButtonNext");
        Loaded();
        Assert.Equal(("sample-018", 2), (Board.CurrentPackDataItem.ID, Board.puzzleWidth));
        Assert.NotEqual(NorvitiaPanel.PANEL_STATE.SHOWING, SceneMain.Instance.TheFinishedMenuBehaviour.PanelState);
        Solve();
        Do("press FinishedMenuBehaviour.ButtonPuzzles");
        Assert.Equal(NorvitiaPanel.PANEL_STATE.SHOWING, Packs.PanelState);
        Assert.Equal("sample", Packs.CurrentPackDataGroup.ID);
    }

    [Fact]
    public void TheTutorialPuzzleFromTheStartScreen()
    {
        Start();
        Assert.Contains("Welcome!", Game.Show());
        Do("press StartupBehaviour.ButtonPlay");
        Loaded();
        Assert.Equal(("tutorial", 3, false), (Board.CurrentPackDataItem.ID, Board.puzzleWidth, Board.rotationEnabled));
        Assert.True(SceneMain.Instance.TheTutorial.IsActive);
        Assert.False(SceneMain.Instance.GoButtonPuzzleMenu.activeSelf);
        Solve();
        Assert.True(SceneMain.Instance.TheFinishedMenuBehaviour.isTutorialPuzzle);
        Assert.Equal(5, Globals.options.LastUsedPuzzleSize);
        Assert.Equal("", Globals.options.InProgress);
        Until(() => !SceneMain.Instance.TheTutorial.IsActive);
    }
}
