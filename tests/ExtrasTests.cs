/*
 * Each test starts the game online through Run.Online, drives it with typed host commands (press,
 * pick, type, key, drag) through Run.Do, and polls Run.Until until the game reaches the awaited
 * state. Checks read the panel text from Game.Show and the game's own objects through
 * SceneMain.Instance and Globals. The static data field is shared by the helpers and the paths, so
 * Start must run before anything else in a test.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// Custom photos, codes, credits, more games, the account panel and saving a finished puzzle's picture,
// from a fresh start with the game's hosts sent to the stand-in asset host (stubs/cdn).
public class ExtrasTests
{
    /// <summary>
    /// Set by Start to the folder Run.Online returns; the picked photo, puzzles/custom and Pictures
    /// paths are all built under it.
    /// </summary>
    static string data;
    /// <summary>
    /// Read through SceneMain.Instance on each use, so they follow the objects rebuilt after
    /// Run.Restart.
    /// </summary>
    static PacksBehaviour Packs => SceneMain.Instance.ThePacksBehaviour;
    static Puzzle Board => SceneMain.Instance.ThePuzzle;

    static void Start() => data = Run.Online();

    static void Until(Func<bool> done) => Run.Until(done);

    static void Do(string command) => Run.Do(command);

    /// <summary>
    /// Gives the localized text for an id, so label checks don't depend on the language in use.
    /// </summary>
    static string Text(string id) => Globals.textManager.GetText(id, "");

    /// <summary>
    /// Takes the first active PackGroup tile with that pack id among the spawned items; First
    /// throws if there is none, which fails the test.
    /// </summary>
    static PackGroup Tile(string id) =>
        Packs.SpawnedItems.Select(s => s.trans.GetComponent<PackGroup>()).First(g => g != null && g.gameObject.activeInHierarchy && g.ThePackDataBase.ID == id);

    /// <summary>
    /// Reads a stored file from puzzles/custom and asserts that it decodes as an image, although
    /// the files end in .bin.
    /// </summary>
    static Texture2D Load(string file)
    {
        var t = new Texture2D(1, 1);
        Assert.True(t.LoadImage(File.ReadAllBytes(Path.Combine(data, "puzzles/custom", file))));
        return t;
    }

    [Fact]
    public void CustomPhotosAddRotateDeleteAndPlayWithPremium()
    {
        Start();
        // an 800x500 picture whose centre square has a red top-left quarter
        var picture = new Texture2D(800, 500);
        for (int y = 0; y < 500; y++)
            for (int x = 0; x < 800; x++)
                picture.SetPixel(x, y, x >= 150 && x < 400 && y >= 250 ? Color.red : Color.blue);
        string file = Path.Combine(data, "photo.jpg");
        File.WriteAllBytes(file, picture.EncodeToJPG(95));
        Do("press GameMenuBehaviour.ButtonPuzzles");
        Tile("custom").UiItem.SimulateClick();
        Do("pick " + file);
        Tile("customadd").UiItem.SimulateClick();
        string id = Packs.CustomPhotoPackDataGroup.ListChildren.Single().ID;
        // The photo is cut to its centre square and stored at four sizes: 1200 for -2x, 600 plain,
        // 300 for -preview-2x and 150 for -preview.
        Assert.Equal(new[] { 1200, 600, 300, 150 }, new[] { "-2x", "", "-preview-2x", "-preview" }.Select(s => Load(id + s + ".bin").width));
        // In the 1200 image the 500 square is scaled by 2.4, so the red quarter covers x 0 to 600
        // and y 600 to 1200, and (300, 900) lies inside it.
        Assert.True(Load(id + "-2x.bin").GetPixel(300, 900).r > 0.8f);
        Do("press PackItem.ButtonRotatePuzzle");
        // After the turn the red quarter moves to the top right, x 600 to 1200, so (900, 900) is
        // red and (300, 900) is not.
        Assert.True(Load(id + "-2x.bin").GetPixel(900, 900).r > 0.8f);
        Assert.True(Load(id + "-2x.bin").GetPixel(300, 900).r < 0.2f);
        // playing one needs premium: without it, Play shows the premium pack
        Packs.CustomPhotoPackDataGroup.ListChildren[0].ThePackBase.UiItem.SimulateClick();
        // Without premium the Play button reads as the upgrade text.
        Assert.Equal(Text("UPGRADE"), Packs.LabelButtonPlay.text);
        Do("press PacksBehaviour.ButtonPlay");
        Assert.Equal("premium", Packs.CurrentPackDataGroup.ID);
        Globals.options.KulKar = true; // premium comes only from a purchase or a code
        // Play switched the list to the premium pack, so the custom photo list is shown again
        // before the photo is picked anew.
        Packs.ShowList(Packs.CustomPhotoPackDataGroup);
        Packs.CustomPhotoPackDataGroup.ListChildren[0].ThePackBase.UiItem.SimulateClick();
        Do("press PacksBehaviour.ButtonPlay");
        Until(() => SceneMain.Instance.ThePuzzle.PuzzleState == Puzzle.PUZZLE_STATE.PLAYING);
        // The board plays the -2x picture, hence width 1200.
        Assert.Equal((id, 1200), (SceneMain.Instance.ThePuzzle.CurrentPackDataItem.ID, SceneMain.Instance.ThePuzzle.TexturePuzzle.width));
        Do("press GameMenuBehaviour.ButtonPuzzles");
        Packs.ShowList(Packs.CustomPhotoPackDataGroup);
        Do("press PackItem.ButtonDeletePuzzle");
        // Confirms the delete in the message box; after that every stored size of the photo must
        // be gone.
        Do("press MessageBoxBehaviour.Button1");
        Assert.Empty(Directory.GetFiles(Path.Combine(data, "puzzles/custom")));
        Assert.Empty(Packs.CustomPhotoPackDataGroup.ListChildren);
    }

    [Fact]
    public void APhotoPuzzleLeftUnfinishedIsInProgressResumedAndGivesItsGoal()
    {
        Start();
        string file = Path.Combine(data, "photo.jpg");
        File.WriteAllBytes(file, new Texture2D(300, 300).EncodeToJPG(90));
        Do("press GameMenuBehaviour.ButtonPuzzles");
        Tile("custom").UiItem.SimulateClick();
        Do("pick " + file);
        Tile("customadd").UiItem.SimulateClick();
        Globals.options.KulKar = true; // premium comes only from a purchase or a code
        Packs.CustomPhotoPackDataGroup.ListChildren[0].ThePackBase.UiItem.SimulateClick();
        while (Packs.GetPuzzleSize() > 2) Do("press PacksBehaviour.ButtonPiecesMinus");
        Do("press PacksBehaviour.ButtonPlay");
        Until(() => Board.PuzzleState == Puzzle.PUZZLE_STATE.PLAYING);
        string id = Board.CurrentPackDataItem.ID;
        Do("press SceneMain.ButtonMenu");
        Packs.ShowList(Packs.ProgressPackDataGroup);
        // Leaving through the menu lists the unfinished photo puzzle under the in-progress group.
        Assert.Equal(id, Packs.ProgressPackDataGroup.ListChildren.Single().ID);
        Run.Restart();
        // After the restart the game resumes the puzzle by itself; Solve waits until the loading
        // panel is hidden and the scatter is over.
        Until(() => Board.PuzzleState == Puzzle.PUZZLE_STATE.PLAYING && !SceneMain.Instance.TheLoadingGameBehaviour.IsActive && !Board.scatteringPieces);
        Assert.Equal(id, Board.CurrentPackDataItem.ID);
        PuzzleTests.Solve();
        Assert.True(Globals.goalManager.GoalCustomPhoto.Obtained);
    }

    [Fact]
    public void PromoCodesAreRefusedFromOptionsAndHelp()
    {
        Start();
        int available = Packs.ListAvailablePackData.Count;
        Do("press GameMenuBehaviour.ButtonOptions");
        Do("press OptionsBehaviour.ButtonRestorePurchases");
        Assert.Contains(Text("ENTER CODE"), Game.Show());
        // Typed into the code box that the restore-purchases button opens.
        Do("type bcd-efg-hij-abcd");
        Do("press MessageBoxBehaviour.Button1");
        Assert.Contains(Text("PROMO CODE INVALID"), Game.Show());
        Do("press MessageBoxBehaviour.Button1");
        Do("press OptionsBehaviour.ButtonHelp");
        Do("press HelpBehaviour.ButtonRestorePurchases");
        Do("type premium2024");
        Do("press MessageBoxBehaviour.Button1");
        Assert.Contains(Text("PROMO CODE INVALID"), Game.Show());
        // SjekkTallet2 also gives false when asked directly with the same code.
        Assert.False(SceneMain.Instance.TheCreditsBehaviour.SjekkTallet2("premium2024", false));
        Assert.Equal(available, Packs.ListAvailablePackData.Count);
        // A refused code unlocks no pack and leaves premium off.
        Assert.False(Globals.options.KulKar);
    }

    [Fact]
    public void CreditsAndMoreGamesOpenFromOptionsAndGoBack()
    {
        Start();
        Do("press GameMenuBehaviour.ButtonOptions");
        Do("press OptionsBehaviour.ButtonCredits");
        Assert.Contains("[CreditsBehaviour]\n  LabelHeader: Credits", Game.Show());
        // Escape leaves the credits and returns to the options panel.
        Do("key Escape");
        Assert.Same(SceneMain.Instance.TheOptionsBehaviour, SceneMain.Instance.CurrentMainPanel);
        Do("press OptionsBehaviour.ButtonMoreGames");
        Assert.Contains("[ShareListBehaviour]\n  LabelHeader: More games", Game.Show());
        Do("press ShareListBehaviour.ButtonBack");
        Assert.Same(SceneMain.Instance.TheOptionsBehaviour, SceneMain.Instance.CurrentMainPanel);
    }

    [Fact]
    public void TheAccountPanelOpensAndSignInIsRefused()
    {
        Start();
        NorvitiaAccountsBehavior accounts = Globals.norvitiaAccountsBehavior;
        // Both callbacks are set during startup, before the panel is opened.
        Assert.NotNull(accounts.CallbackGameplayHasBeenFetched);
        Assert.NotNull(accounts.CallbackBeforeGameplayHasBeenFetched);
        Do("press GameMenuBehaviour.ButtonOptions");
        Do("press OptionsBehaviour.ButtonNorvitiaSaveAccount");
        Assert.Contains("[NorvitiaAccountsBehavior]", Game.Show());
        Do("press NorvitiaAccountsBehavior.ButtonSignIn");
        // Sign-in ends with a failure message that appears only after some frames, so the test
        // polls the panel text.
        Until(() => Game.Show().Contains("Signing in failed."));
        Assert.False(accounts.hasAccount);
    }

    [Fact]
    public void SaveTheFinishedPuzzlesPicture()
    {
        Start();
        Do("press GameMenuBehaviour.ButtonPuzzles");
        PackDataGroup sample = Packs.FindItemInAnyPackDataGroupList("sample");
        Packs.ShowList(sample);
        sample.ListChildren[0].ThePackBase.UiItem.SimulateClick();
        while (Packs.GetPuzzleSize() > 2) Do("press PacksBehaviour.ButtonPiecesMinus");
        Do("press PacksBehaviour.ButtonPlay");
        Puzzle board = SceneMain.Instance.ThePuzzle;
        // Drags start only once no piece is still flying into place.
        Until(() => board.PuzzleState == Puzzle.PUZZLE_STATE.PLAYING && !board.scatteringPieces && board.ArrayPieces.Cast<PuzzlePiece>().All(p => p.TweenFly == null));
        foreach (PuzzlePiece p in board.ArrayPieces)
        {
            // Each unlocked piece is dragged from a point of its sprite bounds to where that same
            // point sits at the piece's original position; the coordinates are formatted
            // invariantly so decimal points stay dots in any culture.
            Vector3 from = p.transform.TransformPoint(p.SpritePiece.CurrentSprite.boundsData[0]);
            Vector3 to = board.TransformPieces.TransformPoint(p.OriginalPosition + p.SpritePiece.CurrentSprite.boundsData[0]);
            if (!p.IsLocked) Do(FormattableString.Invariant($"drag {from.x} {from.y} {to.x} {to.y}"));
        }
        Until(() => SceneMain.Instance.TheFinishedMenuBehaviour.IsActive);
        Do("press FinishedMenuBehaviour.ButtonSave");
        var saved = new Texture2D(1, 1);
        // The picture is saved as Pictures/<puzzle id>.jpg at the full width of the puzzle
        // texture.
        Assert.True(saved.LoadImage(File.ReadAllBytes(Path.Combine(data, "Pictures", sample.ListChildren[0].ID + ".jpg"))));
        Assert.Equal(board.TexturePuzzle.width, saved.width);
    }
}
