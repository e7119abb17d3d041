using System;
using System.IO;
using UnityEngine;
using Xunit;
using S = NorvitiaSave;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveTests
{
    // A fresh, empty save in its own folder; changes still pending for upload are flushed first.
    internal static void Fresh()
    {
        S.Upload();
        string dir = Path.Combine(Path.GetTempPath(), "jigsaw-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("JIGSAW_DATA", dir);
        PlayerPrefs.Reload();
    }

    [Fact]
    public void NumbersMergeLowestHighestOrTakeTheCopy()
    {
        Fresh();
        S.SetInt("n", 5);
        Assert.Equal(5, S.GetInt("n", 0, S.SaveType.Cloud, S.OverwriteWith.Highest)); // no copy yet: local
        S.Upload();
        S.SetInt("n", 2);
        Assert.Equal(2, S.GetInt("n", 0));
        Assert.Equal(2, S.GetInt("n", 0, S.SaveType.Cloud, S.OverwriteWith.Lowest));
        Assert.Equal(5, S.GetInt("n", 0, S.SaveType.NorvitiaAccounts, S.OverwriteWith.Highest));
        Assert.Equal(5, S.GetInt("n", 0, S.SaveType.Cloud));
        S.SetFloat("f", 0.25f);
        S.Upload();
        S.SetFloat("f", 0.75f);
        Assert.Equal(0.75f, S.GetFloat("f", 0, S.SaveType.Cloud, S.OverwriteWith.Highest));
        Assert.Equal(0.25f, S.GetFloat("f", 0, S.SaveType.Cloud, S.OverwriteWith.Lowest));
        // a missing local value counts as the default; false is lower than true
        S.DeleteKey("n");
        Assert.Equal(1, S.GetInt("n", 1, S.SaveType.Cloud, S.OverwriteWith.Lowest));
        S.SetBool("b", true);
        S.Upload();
        S.SetBool("b", false);
        Assert.False(S.GetBool("b", true, S.SaveType.Cloud, S.OverwriteWith.Lowest));
        Assert.True(S.GetBool("b", false, S.SaveType.Cloud, S.OverwriteWith.Highest));
    }

    [Fact]
    public void StringsMergeThroughTheCallbackAndDeletesUpload()
    {
        Fresh();
        S.SetString("s", "cloud");
        S.Upload();
        S.SetString("s", "local");
        Assert.Equal("local|cloud", S.GetString("s", "", S.SaveType.Cloud, (l, c) => l + "|" + c));
        Assert.Equal("cloud", S.GetString("s", "", S.SaveType.Cloud));
        Assert.Equal("local", S.GetString("s", "", S.SaveType.Local, (l, c) => c));
        S.DeleteKey("s");
        S.Upload();
        Assert.Equal("d", S.GetString("s", "d", S.SaveType.Cloud));
        Assert.Equal("y", new Options().TextMergeLongest("x", "y")); // tie: the copy
        Assert.Equal("ab", new Options().TextMergeLongest("ab", "y"));
    }

    [Fact]
    public void StarsCountIsTheSumOfItsDeltas()
    {
        var o = new Options();
        Assert.Equal(0, o.StarsCount);
        o.StarsCount = 7;
        Assert.Equal(7, o.StarsCount);
        o.StarsCount = 4;
        Assert.Equal(4, o.StarsCount);
        for (int i = 1; i <= 30; i++) o.StarsCount = 4 + i * 3; // list folds past 20 entries
        Assert.Equal(94, o.StarsCount);
    }

    [Fact]
    public void OptionsLoadMergesEachFieldByItsMode()
    {
        Fresh();
        Globals.CameraGame = new GameObject("cam").AddComponent<Camera>();
        var o = new Options { FirstLaunch = false, BoughtPacks = "a|", Language = "german" };
        o.StarsCount = 9;
        o.Save();
        S.Upload();
        S.SetInt("s.o.StarsCount", 3);
        S.SetBool("s.o.FirstLaunch", true);
        S.SetString("s.o.BoughtPacks", "a|b|");
        S.SetString("s.o.Language", "french");
        var l = new Options();
        l.Load(S.SaveType.Cloud);
        Assert.Equal(9, l.StarsCount);
        Assert.False(l.FirstLaunch);
        Assert.Equal("a|b|", l.BoughtPacks);
        Assert.Equal("french", l.Language);
        Assert.True(l.resetMacOsGameCenter);
        l.Load(S.SaveType.Local); // a second load appends a delta to reach the loaded total
        Assert.Equal(3, l.StarsCount);
    }

    [Fact]
    public void PackDataItemStarsAreDecimalDigits()
    {
        Fresh();
        var p = new PackDataItem("g/p");
        p.CompletedStars = new[] { true, false, true };
        Assert.Equal(101, p.GetSaveInt());
        p.SetSaveInt(110);
        Assert.Equal(new[] { true, true, false }, p.CompletedStars);
        Assert.True(p.Completed);
        p.SetSaveInt(0);
        Assert.True(p.Completed);
        Assert.Equal(new[] { false, false, false }, p.CompletedStars);
        p.SetSaveInt(-1);
        Assert.False(p.Completed);
        p.Save(); // incomplete: nothing written
        Assert.False(PlayerPrefs.HasKey("s.p.g-p"));
        p.SetSaveInt(100);
        p.Save();
        S.Upload();
        S.SetInt("s.p.g-p", 111);
        p.Load(S.SaveType.Cloud); // Highest
        Assert.Equal(111, p.GetSaveInt());
        p.ClearSave();
        p.Load(S.SaveType.Local);
        Assert.False(p.Completed);
    }

    [Fact]
    public void PackDataGroupSaveString()
    {
        Fresh();
        var g = new PackDataGroup { IsBought = true, IsShown = true, PurchasedOnPlatform = 2 };
        Assert.Equal("1;0;1;2;0", g.GetSaveString());
        g.SetSaveString("0;1");
        Assert.Equal("0;1;1;2;0", g.GetSaveString()); // missing fields kept
        g.SetSaveString("1;x;x;x;1");
        Assert.Equal("1;0;1;-1;1", g.GetSaveString());
        g.SetSaveString("");
        Assert.Equal("0;0;1;-1;1", g.GetSaveString());
        // cloud load: bought from either copy, the other fields local, revoke and platform from the cloud
        g = new PackDataGroup("a/b", "", -1, "", 1, false, "");
        S.SetString("s.g.a-b", "1;0;1;5;0");
        S.Upload();
        S.SetString("s.g.a-b", "0;1;0;3;1");
        g.Load(S.SaveType.Cloud);
        Assert.Equal("1;1;0;5;0", g.GetSaveString());
        g.Load(S.SaveType.Local);
        Assert.Equal("0;1;0;3;1", g.GetSaveString());
    }

    [Fact]
    public void BitStoreBlocksAndSaveString()
    {
        var b = new BitStore(32);
        Assert.Equal("0,0,", b.GetSaveString());
        b.SetBit(31, true);
        b.SetBit(0, true);
        b.SetBit(0, false);
        Assert.Equal("-2147483648,0,", b.GetSaveString());
        b.SetBit(70, true);
        Assert.True(b.GetBit(70));
        Assert.False(b.GetBit(500));
        b.LoadSaveString("5,x,"); // later blocks kept, unreadable block is all set
        Assert.Equal("5,-1,64,", b.GetSaveString());
        b.LoadSaveString("7");
        Assert.Equal("5,-1,64,", b.GetSaveString());
        var e = new BitStore();
        Assert.Equal("", e.GetSaveString());
        e.LoadSaveString("3,");
        Assert.True(e.GetBit(1));
    }

    [Fact]
    public void PackDataGroupStarsFollowChildOrder()
    {
        Fresh();
        var g = new PackDataGroup("st", "", -1, "", 3, false, "");
        var c = g.ListChildren.ConvertAll(x => (PackDataItem)x);
        Assert.Equal("st-002", c[1].ID);
        c[1].CompletedStars = new[] { true, true, false };
        c[2].CompletedStars = new[] { true, false, false };
        g.Save();
        Assert.Equal("6,", S.GetString("s.g.st.s1", ""));
        Assert.Equal("2,", S.GetString("s.g.st.s2", ""));
        Assert.Equal(33, g.CalculateProgressPercentage());
        S.Upload();
        S.SetString("s.g.st.s3", "1,");
        var h = new PackDataGroup("st", "", -1, "", 3, false, "");
        var d = h.ListChildren.ConvertAll(x => (PackDataItem)x);
        d[0].CompletedStars[2] = true; // loading only ever adds stars
        h.LoadPuzzles(S.SaveType.Cloud); // stars take the cloud copy
        Assert.False(d[0].CompletedStars[0]);
        Assert.True(d[0].Completed);
        Assert.Equal(new[] { true, true, false }, d[1].CompletedStars);
        Assert.True(d[2].Completed);
        h.LoadPuzzles(S.SaveType.Local);
        Assert.Equal("1,", h.PuzzlesStar3.GetSaveString());
    }
}
