/*
 * Drives the packs and shop screens through Run's typed commands, starting each test from a first
 * online launch whose hosts are mapped to the local CdnServer. Start stores the new data folder in
 * the static data field, so Cache and the file checks can look inside it. Spawned keeps only the
 * active spawned tiles that carry a given component. Tile and Groups build on Spawned to find a
 * tile by pack ID or to list the visible group IDs in screen order. Tests press or tap by name,
 * wait on frame-driven conditions with Until, then check PacksBehaviour's lists, save keys and
 * cached files.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The packs screen from a fresh start, with the game's hosts sent to the stand-in asset host (stubs/cdn).
public class PacksTests
{
    /// <summary>
    /// Run's shared server; its Requests record lets a test see which paths the game fetched.
    /// </summary>
    static CdnServer Cdn => Run.Cdn;
    /// <summary>
    /// Assigned twice: inside Online's callback, so Cache can use it before the game starts, and
    /// again from Online's return value.
    /// </summary>
    static string data;
    static PacksBehaviour Packs => SceneMain.Instance.ThePacksBehaviour;
    /// <summary>
    /// Local date as eight digits, year first; custom daily IDs end with it and daily items carry
    /// it as Date.
    /// </summary>
    static string Today => DateTime.Now.ToString("yyyyMMdd");

    // A first launch on an empty save; the feed's update notice is waited for and closed.
    static void Start(string cachedFile = null) => data = Run.Online(d => { data = d; if (cachedFile != null) Cache(cachedFile); });

    /// <summary>
    /// Writes a one-byte marker file under the data folder; tests only check whether it exists or
    /// has been removed.
    /// </summary>
    static void Cache(string file)
    {
        // The folders are made first, because File.WriteAllBytes does not create missing
        // directories.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(data, file)));
        File.WriteAllBytes(Path.Combine(data, file), new byte[] { 1 });
    }

    static void Until(Func<bool> done) => Run.Until(done);

    /// <summary>
    /// Fails the test unless the game answers the command with an empty string.
    /// </summary>
    static void Do(string command) => Run.Do(command);

    /// <summary>
    /// Inactive or destroyed tiles are dropped, and so are items without a T component, so one list
    /// yields group tiles, puzzle tiles or featured tiles. The order is SpawnedItems' order, which
    /// the sort checks rely on.
    /// </summary>
    static T[] Spawned<T>() where T : Component =>
        Packs.SpawnedItems.Where(s => s.trans != null && s.trans.gameObject.activeInHierarchy).Select(s => s.trans.GetComponent<T>()).Where(c => c != null).ToArray();

    /// <summary>
    /// First throws when no visible tile has the ID, so a missing tile fails the test right here.
    /// </summary>
    static PackGroup Tile(string id) => Spawned<PackGroup>().First(g => g.ThePackDataBase.ID == id);

    static string[] Groups() => Spawned<PackGroup>().Select(g => g.ThePackDataBase.ID).ToArray();

    [Fact]
    public void BrowseTheCollectionOpenAPackAndGoBack()
    {
        Start();
        Do("press GameMenuBehaviour.ButtonPuzzles");
        string shown = Game.Show();
        foreach (string label in new[] { "My collection", "Premium daily", "Today's puzzle", "Sample", "Shop", "My photos", "Manage packs" })
            Assert.Contains(label, shown);
        // The tap waits for the tile's preview texture, which arrives from the server.
        Until(() => Tile("sample").SpritePreview.material.mainTexture != null);
        Do("tap Sample"); // the tile, by its label
        Assert.Equal("sample", Packs.CurrentPackDataGroup.ID);
        // At least six puzzle tiles of the opened pack have their preview loaded.
        Until(() => Spawned<PackItem>().Count(p => p.TexturePreview != null) >= 6);
        Assert.True(File.Exists(Path.Combine(data, "puzzles/sample/sample-001-preview-2x.bin")));
        Do("key Escape");
        // Escape leaves the pack, which clears CurrentPackDataGroup and brings back the group
        // list.
        Assert.Null(Packs.CurrentPackDataGroup);
        Assert.Contains("greatnature", Groups());
    }

    [Fact]
    public void SearchByNameAndCycleTheSort()
    {
        Start();
        Do("press GameMenuBehaviour.ButtonPuzzles");
        Do("press PackHeader.ButtonSearch");
        Do("type wild");
        // With no sort chosen the matches come in the game's own order.
        Assert.Equal(new[] { "wildanimals", "wildanimals2", "wildanimals3", "wilderness", "wilderness2", "wildwest" }, Groups());
        Do("press PackHeader.ButtonSort");
        // Each press of the sort button moves SortPuzzles one step.
        Assert.Equal(1, Globals.options.SortPuzzles);
        Assert.Equal("wildwest", Groups()[3]); // A-Z: "Wild Animals 3" < "Wild West" < "Wilderness"
        Do("press PackHeader.ButtonSort");
        Assert.Equal(2, Globals.options.SortPuzzles); // progress: all at 0%, then by name
        Assert.Equal("wildwest", Groups()[3]);
        Do("press PackHeader.ButtonSort");
        Assert.Equal("wildwest", Groups()[5]); // new: the game's order
    }

    [Fact]
    public void DailyAndPremiumDailyAndTheDayRollover()
    {
        Start();
        Do("press GameMenuBehaviour.ButtonPuzzles");
        // The first daily entry is the feed's custom puzzle for today.
        Assert.Equal("custom-daily-" + Today, Packs.DailyPackDataGroup.ListChildren[0].ID);
        PackDataItem premium = Packs.PremiumDailyPackDataItems[0];
        Assert.Equal(Packs.GetPremiumDailyItemString(0), premium.ID);
        // A premium daily ID's text before its first dash is its parent folder.
        Assert.Equal(premium.ID.Split('-')[0], premium.ParentFolder);
        Spawned<PackItem>().First(p => p.ThePackDataBase == Packs.DailyPackDataGroup.ListChildren[0]).UiItem.SimulateClick();
        Assert.Equal("A custom daily puzzle from the feed.", Packs.LabelDescription.text);
        // tomorrow's puzzle was finished once; on the new day it starts again
        string tomorrow = Packs.GetDailyItemString(1);
        // 111 marks all three stars, one decimal digit each (see
        // PackDataItemStarsAreDecimalDigits).
        NorvitiaSave.SetInt("s.p." + tomorrow, 111);
        // One extra day in the daily list; ButtonBack below rebuilds it.
        Packs.dailyAddExtra = 1;
        Do("press PacksBehaviour.ButtonBack");
        Assert.Equal(tomorrow, Packs.DailyPackDataGroup.ListChildren[0].ID);
        Assert.Equal("custom-daily-" + Today, Packs.DailyPackDataGroup.ListChildren[1].ID);
        // GetInt's default of -1 shows the finished puzzle's key was removed.
        Assert.Equal(-1, NorvitiaSave.GetInt("s.p." + tomorrow, -1));
    }

    [Fact]
    public void ShopUnderItsGroupsAndBuyingFails()
    {
        Start();
        Do("press GameMenuBehaviour.ButtonShop");
        // Featured banners come in the feed's order.
        Assert.Equal(new[] { "lakes4", "adventure4" }, Spawned<PackFeaturedGroup>().Select(f => f.ThePackDataBase.ID));
        string shown = Game.Show();
        foreach (string label in new[] { "Sale", "Popular", "Newest", "Animals", "Sale -40%" })
            Assert.Contains(label, shown);
        Assert.Equal("Popular", Tile("dogs").LabelBanner.text);
        Assert.Equal("New", Tile("castles").LabelBanner.text);
        Tile("cats").UiItem.SimulateClick();
        // The purchase is attempted with no store answer in this setting, so it is reported as
        // failed.
        Do("press PackGroupHeader.ButtonBuy");
        Assert.Contains("Purchase failed.", Game.Show());
        PackDataGroup cats = Packs.FindItemInAnyPackDataGroupList("cats");
        Assert.False(cats.IsBought);
        Assert.Contains(cats, Packs.ListShopPackData);
        // the store's answer for a paid sale item, which only a test can give here
        NorvitiaIapSystem.Instance.PurchaseSuccessful(false, "cats.sale");
        Assert.True(cats.IsBought);
        Assert.Contains(cats, Packs.ListAvailablePackData);
        Assert.DoesNotContain(cats, Packs.ListShopPackData);
        // The group save string starts with IsBought, as in PackDataGroupSaveString.
        Assert.StartsWith("1;", NorvitiaSave.GetString("s.g.cats", ""));
    }

    [Fact]
    public void ManageHidesAndShowsPacksAndDeletesHiddenFiles()
    {
        Start();
        // A cached picture for desert, so the deletion on hiding can be checked.
        Cache("puzzles/desert/desert-001.bin");
        Do("press GameMenuBehaviour.ButtonPuzzles");
        Tile("manage").UiItem.SimulateClick();
        // Inside the manage list a tap toggles the pack's visibility.
        Tile("desert").UiItem.SimulateClick();
        Assert.False(Packs.FindItemInAnyPackDataGroupList("desert").IsShown);
        Do("press PacksBehaviour.ButtonBack");
        // Leaving the manage list deletes the hidden pack's folder.
        Assert.False(Directory.Exists(Path.Combine(data, "puzzles/desert")));
        Assert.DoesNotContain("desert", Groups());
        Tile("manage").UiItem.SimulateClick();
        Tile("desert").UiItem.SimulateClick();
        Assert.DoesNotContain("LabelBanner: Hidden", Game.Show());
        Do("press PacksBehaviour.ButtonBack");
        Assert.Contains("desert", Groups());
    }

    [Fact]
    public void TheFeedIsAppliedAtStart()
    {
        Start("puzzles/sample/sample-001-2x.bin");
        // The feed's values are applied during the first launch.
        Assert.Equal(200, Globals.options.LastUpdateCheck);
        PackDataGroup cats = Packs.FindItemInAnyPackDataGroupList("cats");
        // Tuple comparison checks the sale mark, percentage and price together.
        Assert.Equal(("sale", "40", "$1.99"), (cats.MarkGroup, cats.SalePercentage, cats.Price));
        Assert.Equal("popular", Packs.FindItemInAnyPackDataGroupList("dogs").MarkGroup);
        Assert.Equal("hidden", Packs.FindItemInAnyPackDataGroupList("paintings").MarkGroup);
        Assert.Equal(new[] { "lakes4", "adventure4" }, Packs.ListFeaturedPackData.Select(p => p.ID));
        Assert.Equal(new[] { "paintings", "castles" }, Packs.ListShopPackData.Take(2).Select(p => p.ID));
        Assert.Equal(Today, Packs.ListDailyCustom.Single().Date);
        // The cached picture written before the launch is gone after the feed is applied.
        Assert.False(File.Exists(Path.Combine(data, "puzzles/sample/sample-001-2x.bin")));
        // the puzzles text is asked for, and a small one is not kept
        Until(() => Cdn.Requests.ToArray().Any(r => r.EndsWith("/text/puzzles.txt")));
        Assert.False(File.Exists(Path.Combine(data, "text/puzzles.txt")));
        // a sale seen on the first launch is not announced; a changed one is, on the next
        Assert.Equal("cats,dogs,birds,castles", Globals.options.LastSaleMessage);
        // Game.Quit then Game.Start on the same folder; the key is changed between them, and
        // PlayerPrefs.Save writes it out before the restart.
        Game.Quit();
        NorvitiaSave.SetString("s.o.LastSaleMessage", "old");
        PlayerPrefs.Save();
        Game.Start();
        Until(() => SceneMain.Instance.ThePopupMessageBehaviour.LabelMessage.text == "Sale! 40% off: Cats, Dogs, Birds, Castles");
    }

    [Fact]
    public void DownloadABackgroundAndAllPuzzles()
    {
        Start();
        Do("press GameMenuBehaviour.ButtonOptions");
        // Picking a background that is not cached downloads it; the option changes once it
        // arrives.
        Do("tap ScBackground-04");
        Until(() => Globals.options.Background == "ScBackground-04");
        Assert.True(SceneMain.Instance.TheOptionsBehaviour.FindBackgroundItem("ScBackground-04").IsFileCached());
        Do("press GameMenuBehaviour.ButtonOptions");
        Do("press OptionsBehaviour.ButtonDownloadPuzzles");
        // Waits for the last of the pack's 18 pictures, then counts them all.
        Until(() => File.Exists(Path.Combine(data, "puzzles/sample/sample-018-2x.bin")));
        Assert.Equal(18, Directory.GetFiles(Path.Combine(data, "puzzles/sample"), "sample-*-2x.bin").Length);
    }
}
