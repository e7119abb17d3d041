/*
 * Plays puzzles end to end through Run's commands. Choose opens a pack's list and clicks a puzzle
 * tile to reach its options. Play lowers the piece count and sets rotation before pressing play,
 * and Loaded then waits for the loading panel to go, the PLAYING state and a still board. Place
 * and Solve move pieces with taps and drags whose screen points come from each piece's sprite
 * bounds and OriginalPosition. Tests check the board, the panels, Globals.options and the save
 * keys that the game writes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using State = Puzzle.PUZZLE_STATE;

// Playing puzzles from the start; pictures from the stand-in asset host (stubs/cdn) or the bundle.
public class PuzzleTests
{
    static SceneMain S => SceneMain.Instance;
    static Puzzle Board => S.ThePuzzle;
    static PacksBehaviour Packs => S.ThePacksBehaviour;

    // A start on a new save (the feed's update notice closed), or on the same save again.
    static void Start(bool newSave = true)
    {
        if (newSave) Run.Online();
        else Game.Start();
    }

    static void Until(Func<bool> done) => Run.Until(done);

    static void Do(string command) => Run.Do(command);

    static bool Showing(NorvitiaPanel panel) => panel.PanelState == NorvitiaPanel.PANEL_STATE.SHOWING;

    /// <summary>
    /// No scatter, no pending rotation and no piece in flight, so positions read afterwards are
    /// final.
    /// </summary>
    static bool Settled() => !Board.scatteringPieces && Board.ListRotation.Count == 0 && Board.ArrayPieces.Cast<PuzzlePiece>().All(p => p.TweenFly == null);

    // The board built (the loading panel gone) and still.
    static void Loaded() => Until(() => !S.TheLoadingGameBehaviour.IsActive && Board.PuzzleState == State.PLAYING && Settled());

    // The options of a pack's puzzle, opened by a tap on its tile.
    static void Choose(string pack, int index)
    {
        // The puzzles button is pressed only when the packs panel is not already showing.
        if (!Showing(Packs)) Do("press GameMenuBehaviour.ButtonPuzzles");
        PackDataGroup group = Packs.FindItemInAnyPackDataGroupList(pack);
        // ShowList opens the group directly, without tapping its tile.
        Packs.ShowList(group);
        group.ListChildren[index].ThePackBase.UiItem.SimulateClick();
    }

    /// <summary>
    /// Only the minus button is used, so a size above the current one is left unchanged.
    /// </summary>
    static void Play(int size, bool rotation = false)
    {
        while (Packs.GetPuzzleSize() > size) Do("press PacksBehaviour.ButtonPiecesMinus");
        // The toggle is tapped only when it differs from the wanted state.
        if (Packs.ToggleRotate.IsOn != rotation) Do("tap ToggleRotate");
        Do("press PacksBehaviour.ButtonPlay");
        Loaded();
    }

    /// <summary>
    /// The first bounds entry of the current sprite, in the piece's local space, turned into world
    /// coordinates.
    /// </summary>
    static Vector3 Middle(PuzzlePiece p) => p.transform.TransformPoint(p.SpritePiece.CurrentSprite.boundsData[0]);

    /// <summary>
    /// Invariant formatting keeps a dot as the decimal separator whatever the machine's culture.
    /// </summary>
    static void Drag(Vector3 a, Vector3 b) => Do(FormattableString.Invariant($"drag {a.x} {a.y} {b.x} {b.y}"));

    // A piece turned to 0 by taps, then dragged from its middle to the middle of its place.
    static void Place(PuzzlePiece p)
    {
        // At most four taps, so a piece that never reaches 0 cannot loop forever; Middle is
        // recomputed for each tap.
        for (int i = 0; i < 4 && p.Rotation != 0; i++) Do(FormattableString.Invariant($"tap {Middle(p).x} {Middle(p).y}"));
        // The target is the piece's home position plus the same sprite offset, taken through the
        // pieces' parent transform.
        Drag(Middle(p), Board.TransformPieces.TransformPoint(p.OriginalPosition + p.SpritePiece.CurrentSprite.boundsData[0]));
    }

    internal static void Solve()
    {
        // Locked pieces are skipped, including those already snapped in together with a placed
        // neighbour.
        foreach (PuzzlePiece p in Board.ArrayPieces) if (!p.IsLocked) Place(p);
        // Finishing is complete once the fade tween is cleared.
        Until(() => Board.TweenFinishedFade == null);
    }

    /// <summary>
    /// Each sprite name loses its "star-list-" prefix, giving for example "on off off".
    /// </summary>
    static string Stars() => string.Join(" ", Packs.SpriteStars.Select(s => s.CurrentSprite.name.Replace("star-list-", "")));

    [Fact]
    public void ChooseAPuzzleAndContinueOrStartNew()
    {
        Start();
        Choose("sample", 0);
        // The first sample puzzle opens at 25 pieces.
        Assert.Equal("A red barn in a green field.", Packs.LabelDescription.text);
        Assert.Equal("25", Packs.LabelNumPieces.text);
        Do("press PacksBehaviour.ButtonPiecesMinus");
        Assert.Equal(("16", "on off off"), (Packs.LabelNumPieces.text, Stars()));
        // Three presses of plus reach 64 pieces and all three stars.
        for (int i = 0; i < 3; i++) Do("press PacksBehaviour.ButtonPiecesPlus");
        Assert.Equal(("64", "on on on"), (Packs.LabelNumPieces.text, Stars()));
        // At 64 pieces no minus press is needed; rotation is switched on.
        Play(8, true);
        Assert.Equal((8, true, "sample-001"), (Board.puzzleWidth, Board.rotationEnabled, Board.CurrentPackDataItem.ID));
        Assert.Contains(Board.ArrayPieces.Cast<PuzzlePiece>(), p => p.Rotation != 0);
        // InProgress lists started puzzle IDs, each followed by a bar.
        Assert.Equal("sample-001|", Globals.options.InProgress);
        Vector3 before = Board.ArrayPieces[3, 3].transform.localPosition;
        // the same puzzle again: continue, or start new
        Choose("sample", 0);
        Do("press PacksBehaviour.ButtonPlay");
        Assert.Contains("Continue", Game.Show());
        Do("press MessageBoxBehaviour.Button1");
        Loaded();
        // Button1 continues: the piece is back where it was.
        Assert.Equal(before, Board.ArrayPieces[3, 3].transform.localPosition);
        Choose("sample", 0);
        Do("press PacksBehaviour.ButtonPlay");
        Do("press MessageBoxBehaviour.Button2");
        Loaded();
        // Button2 starts anew, with a fresh scatter.
        Assert.NotEqual(before, Board.ArrayPieces[3, 3].transform.localPosition);
    }

    [Fact]
    public void ADownloadFailureShowsItsMessage()
    {
        // Network set to none, so the server is never reached.
        Run.Fresh(); // no internet
        // The second sample puzzle is not cached and has to be downloaded.
        Choose("sample", 1);
        Until(() => Game.Show().Contains("The puzzle could not be downloaded."));
    }

    [Fact]
    public void PlayToTheFinishWithStarsGoalsAndSave()
    {
        string cached = null; // the picture's cache file, cut short: it is fetched anew
        // Three bytes only, the start of a JPEG; cached is set inside the callback so the check
        // below can read its length.
        Run.Online(data => File.WriteAllBytes(cached = Directory.CreateDirectory(Path.Combine(data, "puzzles/sample")).FullName + "/sample-002-2x.bin", new byte[] { 0xFF, 0xD8, 0xFF }));
        // Set before the board is built.
        Globals.options.ShowTime = true;
        Choose("sample", 1);
        Play(4);
        // Longer than three bytes: the short cache file was replaced by a fresh download.
        Assert.True(new FileInfo(cached).Length > 3);
        PuzzlePiece corner = Board.ArrayPieces[0, 0];
        Assert.Equal("Standard-" + corner.GetPieceTypeString(), corner.SpritePiece.CurrentSprite.name);
        Assert.StartsWith("ww", corner.GetPieceTypeString());
        // The facing sides of two neighbours are asserted to differ.
        Assert.NotEqual(Board.ArrayPieces[1, 0].SideLeft, corner.SideRight);
        // Timer shown as minutes and seconds, still under ten seconds.
        Assert.Matches("^00:0[0-9]$", S.TextTime.text);
        // a neighbour dropped where it belongs joins the piece, and the two move as one
        PuzzlePiece a = Board.ArrayPieces[1, 1], b = Board.ArrayPieces[2, 1];
        // a is moved off its place first.
        Drag(Middle(a), new Vector3(-50, -280));
        // b is dropped next to a as in the finished picture, five units off, close enough to join.
        Drag(Middle(b), a.transform.TransformPoint(b.OriginalPosition - a.OriginalPosition + b.SpritePiece.CurrentSprite.boundsData[0]) + new Vector3(5, -5));
        Assert.Same(Board.FindConnectionsItem(a), Board.FindConnectionsItem(b));
        Place(a);
        // Placing a also locks b, which lands exactly on its own place.
        Assert.True(a.IsLocked && b.IsLocked && b.transform.localPosition.x == b.OriginalPosition.x);
        Solve();
        Assert.True(Board.PuzzleState == State.FINISHED && Showing(S.TheFinishedMenuBehaviour));
        Assert.StartsWith("Time: 00:", S.TheFinishedMenuBehaviour.LabelTime.text);
        // Finishing at 16 pieces earns only the first star.
        Assert.Equal(new[] { true, false, false }, ((PackDataItem)Packs.FindItemInAnyPackDataGroupList("sample").ListChildren[1]).CompletedStars);
        // 100 is the first star alone as decimal digits.
        Assert.Equal(100, NorvitiaSave.GetInt("s.p.sample-002", -1));
        Assert.Equal("", Globals.options.InProgress);
        Assert.Equal(1, Globals.goalManager.NumCompletedPuzzles4x4);
        Until(() => Game.Show().Contains("LabelMessage: Goal completed: Complete a puzzle with 16 pieces."));
        Until(() => S.ThePopupMessageBehaviour.ListQueuedMessages.Count == 0);
        // One star from the puzzle plus every obtained goal's reward.
        Assert.Equal(1 + Globals.goalManager.ListGoals.Where(g => g.Obtained).Sum(g => g.StarReward), Globals.options.StarsCount);
        // After the finish the pieces are hidden and the whole picture is shown.
        Assert.False(corner.gameObject.activeSelf);
        Assert.True(Board.SpritePreview.gameObject.activeInHierarchy);
    }

    [Fact]
    public void TheMenuTools()
    {
        Start();
        Choose("sample", 2);
        // A 3 by 3 board, so [1,1] is the only inner piece.
        Play(3);
        Do("press SceneMain.ButtonPuzzleMenu");
        // The first opening shows the edges tutorial label.
        Assert.True(Showing(S.ThePuzzleMenuBehaviour) && S.ThePuzzleMenuBehaviour.GoLabelTutorialShowEdges.activeInHierarchy);
        // Show edges hides inner pieces and keeps edge pieces.
        Do("press PuzzleMenuBehaviour.ButtonShowEdges");
        Assert.True(Globals.options.TutorialPuzzleMenuShown);
        Assert.False(Board.ArrayPieces[1, 1].gameObject.activeSelf);
        Assert.True(Board.ArrayPieces[0, 1].gameObject.activeSelf);
        Do("press PuzzleMenuBehaviour.ButtonShowEdges");
        Assert.True(Board.ArrayPieces[1, 1].gameObject.activeSelf);
        Do("press PuzzleMenuBehaviour.ButtonFullPreview");
        Assert.True(Board.SpriteFullPreview.gameObject.activeInHierarchy);
        Do("press PuzzleMenuBehaviour.ButtonPreviewWindow");
        Assert.True(Board.TransformSmallPreview.gameObject.activeInHierarchy);
        Vector3[] before = Board.ArrayPieces.Cast<PuzzlePiece>().Select(p => p.transform.localPosition).ToArray();
        // Moving pieces scatters them; Settled waits for the flight to end.
        Do("press PuzzleMenuBehaviour.ButtonMovePieces");
        Until(Settled);
        Assert.NotEqual(before, Board.ArrayPieces.Cast<PuzzlePiece>().Select(p => p.transform.localPosition).ToArray());
        Do("press PuzzleMenuBehaviour.ButtonPause");
        // Pausing hides the pieces.
        Assert.False(Board.TransformPieces.gameObject.activeInHierarchy);
        Assert.Equal("Paused", Board.LabelPaused.text);
        Do("press PuzzleMenuBehaviour.ButtonPause");
        // With lock on, a drag leaves the piece where it was.
        Do("press PuzzleMenuBehaviour.ButtonLock");
        PuzzlePiece piece = Board.ArrayPieces[1, 1];
        Vector3 at = piece.transform.localPosition;
        Drag(Middle(piece), Vector3.zero);
        Assert.Equal(at, piece.transform.localPosition);
        Do("press PuzzleMenuBehaviour.ButtonLock");
        Drag(Middle(piece), Vector3.zero);
        Assert.NotEqual(at, piece.transform.localPosition);
        // the next board starts with every tool off, and its button shows it
        Choose("sample", 3);
        Play(2);
        // The full preview button starts in the inactive colour on the next board.
        Assert.Equal(PuzzleMenuBehaviour.COLOR_NOTACTIVE, S.ThePuzzleMenuBehaviour.SpriteButtonFullPreview.color);
    }

    [Fact]
    public void ProgressIsSavedContinuedAfterARestartAndDeleted()
    {
        Start();
        Choose("sample", 3);
        // sample-004 is started and left in progress.
        Play(3);
        Choose("sample", 4);
        Play(3, true);
        Place(Board.ArrayPieces[0, 0]);
        string pieces = NorvitiaSave.GetString("s.s.sample-005.pieces", "");
        // The saved piece string for the placed corner contains this substring.
        Assert.Contains(",0,1;", pieces);
        // Both started puzzles, in the order they were begun.
        Assert.Equal("sample-004|sample-005|", Globals.options.InProgress);
        Game.Quit();
        Start(false);
        // After the restart the last board is loaded again on its own.
        Loaded();
        Assert.Equal(("sample-005", true), (Board.CurrentPackDataItem.ID, Board.rotationEnabled));
        Assert.True(Board.ArrayPieces[0, 0].IsLocked);
        // Reloading leaves the saved pieces string as it was.
        Assert.Equal(pieces, NorvitiaSave.GetString("s.s.sample-005.pieces", ""));
        Do("key Space"); // Space (or Menu) opens the puzzle menu
        Assert.True(Showing(S.ThePuzzleMenuBehaviour));
        // the progress list: one deleted, then all
        Do("press GameMenuBehaviour.ButtonPuzzles");
        // The progress group lists the puzzles in progress.
        Packs.ShowList(Packs.ProgressPackDataGroup);
        Assert.Equal(new[] { "sample-004", "sample-005" }, Packs.ProgressPackDataGroup.ListChildren.Select(i => i.ID));
        ((PackItem)Packs.ProgressPackDataGroup.ListChildren[0].ThePackBase).ButtonDelete();
        Do("press MessageBoxBehaviour.Button1");
        Assert.Equal("sample-005|", Globals.options.InProgress);
        // Deleting removes the puzzle's saved pieces as well.
        Assert.Equal("", NorvitiaSave.GetString("s.s.sample-004.pieces", ""));
        // Delete all also asks for confirmation.
        Do("press PackProgressHeader.ButtonDeleteAll");
        Do("press MessageBoxBehaviour.Button1");
        Assert.Equal("", Globals.options.InProgress);
    }

    [Fact]
    public void TheFinishedBarsNextPuzzleAndBackToPuzzles()
    {
        Start();
        // Index 17 is sample-018, the pack's last puzzle.
        Choose("sample", 17);
        Play(2);
        Solve();
        Do("press FinishedMenuBehaviour.ButtonNext");
        Assert.True(Showing(Packs)); // the pack's last puzzle: back to the puzzles
        // Index 16 is sample-017; Next then opens sample-018 at the same width.
        Choose("sample", 16);
        Play(2);
        Solve();
        Do("press FinishedMenuBehaviour.ButtonNext");
        Loaded();
        Assert.Equal(("sample-018", 2), (Board.CurrentPackDataItem.ID, Board.puzzleWidth));
        Assert.False(Showing(S.TheFinishedMenuBehaviour));
        Solve();
        // ButtonPuzzles returns to the list of the board's pack.
        Do("press FinishedMenuBehaviour.ButtonPuzzles");
        Assert.True(Showing(Packs));
        Assert.Equal("sample", Packs.CurrentPackDataGroup.ID);
    }

    [Fact]
    public void TheFinishedBarSavesAndFollowsTheBoardsOwnPicture()
    {
        // sample-002's picture is red in the cache; the others come grey from the asset host
        var red = new MemoryStream();
        // A 1200 by 1200 JPEG whose every pixel is full red (every third byte is 255), with green
        // at zero.
        new StbImageWriteSharp.ImageWriter().WriteJpg(Enumerable.Range(0, 1200 * 1200 * 3).Select(i => (byte)(i % 3 == 0 ? 255 : 0)).ToArray(), 1200, 1200, StbImageWriteSharp.ColorComponents.RedGreenBlue, red, 90);
        // Written before the launch, so sample-002 is taken from the cache.
        string data = Run.Online(d => { Directory.CreateDirectory(d + "/puzzles/sample"); File.WriteAllBytes(d + "/puzzles/sample/sample-002-2x.bin", red.ToArray()); });
        Choose("sample", 16);
        Play(2);
        // Opening sample-002's options loads its red picture while the sample-017 board stays.
        Choose("sample", 1); // another puzzle's options, then back to the board
        Until(() => Board.TexturePuzzle.name == "sample-002");
        // Escape closes panels until none is left, at most five times.
        for (int i = 0; i < 5 && S.CurrentMainPanel != null; i++) Do("key Escape");
        Solve();
        Assert.Equal(State.FINISHED, Board.PuzzleState);
        Do("press FinishedMenuBehaviour.ButtonSave");
        Texture2D saved = new Texture2D(1, 1);
        saved.LoadImage(File.ReadAllBytes(data + "/Pictures/sample-017.jpg"));
        // Green above 0.4 at the centre: the saved file is sample-017's grey picture, not the red
        // one.
        Assert.True(saved.GetPixel(600, 600).g > 0.4f);
        Do("press FinishedMenuBehaviour.ButtonNext");
        Loaded();
        // The next board's pieces use sample-018's picture.
        Assert.Equal("sample-018", Board.CollectionPieces.materials[0].mainTexture.name); // the picture the pieces are cut from
    }

    [Fact]
    public void TheTutorialPuzzleFromTheStartScreen()
    {
        Start();
        Assert.Contains("Welcome!", Game.Show());
        Do("press StartupBehaviour.ButtonPlay");
        Loaded();
        Assert.Equal(("tutorial", 3, false), (Board.CurrentPackDataItem.ID, Board.puzzleWidth, Board.rotationEnabled));
        // The tutorial runs and the puzzle menu button stays hidden.
        Assert.True(S.TheTutorial.IsActive);
        Assert.False(S.GoButtonPuzzleMenu.activeSelf);
        Solve();
        Assert.True(S.TheFinishedMenuBehaviour.isTutorialPuzzle);
        // After the tutorial the last used size is 5 and nothing is in progress.
        Assert.Equal((5, ""), (Globals.options.LastUsedPuzzleSize, Globals.options.InProgress));
        Until(() => !S.TheTutorial.IsActive);
        // the size chosen next is the size played
        Do("press FinishedMenuBehaviour.ButtonPuzzles");
        Choose("sample", 0);
        Play(3);
        Assert.Equal(3, Board.puzzleWidth);
    }

    [Fact]
    public void ATutorialLeftEarlyIsClosedByTheNextBoard()
    {
        Start();
        Do("press StartupBehaviour.ButtonPlay");
        Loaded();
        // Escape leaves the tutorial board before it is solved.
        Do("key Escape");
        Choose("sample", 0);
        Play(2);
        Assert.False(S.TheTutorial.IsActive);
        // With the tutorial closed, Space opens the puzzle menu again.
        Do("key Space");
        Assert.True(Showing(S.ThePuzzleMenuBehaviour));
    }

    [Fact]
    public void TheBackBarLeavesTheLoadingPanelForThePuzzlesOptions()
    {
        Start();
        Do("press SceneMain.ButtonMenu");
        Do("press GameMenuBehaviour.ButtonOptions");
        Do("press OptionsBehaviour.ButtonDownloadPuzzles"); // a long queue of downloads
        Choose("sample", 3);
        // With downloads queued, play shows the loading panel first.
        Do("press PacksBehaviour.ButtonPlay");
        Assert.True(Showing(S.TheLoadingGameBehaviour));
        Do("press SceneMain.ButtonPanelBarBack");
        // Back returns to the packs panel with the puzzle's options still open.
        Assert.True(Showing(Packs) && Packs.GoGameOptions.activeSelf && !Showing(S.TheLoadingGameBehaviour));
    }
}
