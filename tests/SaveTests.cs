/*
 * Checks the save encodings directly on Options, PackDataItem, PackDataGroup and BitStore, without
 * a running scene. Fresh points JIGSAW_DATA at a new temporary folder and reloads PlayerPrefs, so
 * every test that uses save keys starts empty. The assembly attribute turns off parallel runs,
 * since tests share the environment variables, PlayerPrefs and the game. Each test sets values,
 * reads back the save int or string, and loads saved keys to check how they are parsed.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using S = NorvitiaSave;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveTests
{
    // A fresh, empty save in its own folder.
    internal static void Fresh()
    {
        // A new GUID for each call, so no folder is reused.
        string dir = Path.Combine(Path.GetTempPath(), "jigsaw-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("JIGSAW_DATA", dir);
        // Reload makes PlayerPrefs read from the newly set folder.
        PlayerPrefs.Reload();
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
        // The last value is 4 + 30 × 3 = 94.
        for (int i = 1; i <= 30; i++) o.StarsCount = 4 + i * 3; // list folds past 20 entries
        Assert.Equal(94, o.StarsCount);
    }

    [Fact]
    public void PackDataItemStarsAreDecimalDigits()
    {
        Fresh();
        // The slash in the ID becomes a dash in the key "s.p.g-p".
        var p = new PackDataItem("g/p");
        p.CompletedStars = new[] { true, false, true };
        // Stars become decimal digits, star 1 first: true, false, true gives 101.
        Assert.Equal(101, p.GetSaveInt());
        p.SetSaveInt(110);
        Assert.Equal(new[] { true, true, false }, p.CompletedStars);
        p.SetSaveInt(11); // stars 2 and 3 without star 1
        Assert.Equal(new[] { false, true, true }, p.CompletedStars);
        Assert.True(p.Completed);
        // 0 still counts as completed with no stars; only -1 means not completed.
        p.SetSaveInt(0);
        Assert.True(p.Completed);
        Assert.Equal(new[] { false, false, false }, p.CompletedStars);
        p.SetSaveInt(-1);
        Assert.False(p.Completed);
        p.Save(); // incomplete: nothing written
        Assert.False(PlayerPrefs.HasKey("s.p.g-p"));
        p.SetSaveInt(100);
        p.Save();
        // Load reads the key written straight to the save.
        S.SetInt("s.p.g-p", 111);
        p.Load(S.SaveType.Local);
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
        // The fields in order are IsBought, 0, IsShown, PurchasedOnPlatform and 0.
        Assert.Equal("1;0;1;2;0", g.GetSaveString());
        g.SetSaveString("0;1");
        Assert.Equal("0;1;1;2;0", g.GetSaveString()); // missing fields kept
        g.SetSaveString("1;x;x;x;1");
        // Unreadable fields give 0, the kept 1 and -1 in turn.
        Assert.Equal("1;0;1;-1;1", g.GetSaveString());
        g.SetSaveString("");
        Assert.Equal("0;0;1;-1;1", g.GetSaveString());
        g = new PackDataGroup("a/b", "", -1, "", 1, false, "");
        S.SetString("s.g.a-b", "0;1;0;3;1");
        g.Load(S.SaveType.Local);
        Assert.Equal("0;1;0;3;1", g.GetSaveString());
    }

    [Fact]
    public void BitStoreBlocksAndSaveString()
    {
        var b = new BitStore(32);
        // Thirty-two bits are stored as two blocks.
        Assert.Equal("0,0,", b.GetSaveString());
        b.SetBit(31, true);
        b.SetBit(0, true);
        b.SetBit(0, false);
        // Bit 31 alone makes the first block int.MinValue.
        Assert.Equal("-2147483648,0,", b.GetSaveString());
        // Bit 70 adds a third block, holding 64.
        b.SetBit(70, true);
        Assert.True(b.GetBit(70));
        Assert.False(b.GetBit(500));
        b.LoadSaveString("5,x,"); // later blocks kept, unreadable block is all set
        Assert.Equal("5,-1,64,", b.GetSaveString());
        b.LoadSaveString("7");
        // Input with no comma leaves the store as it was.
        Assert.Equal("5,-1,64,", b.GetSaveString());
        var e = new BitStore();
        Assert.Equal("", e.GetSaveString());
        e.LoadSaveString("3,");
        // "3," sets bits 0 and 1.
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
        // Per star, a bitset over children: star 1 on st-002 and st-003 is 6, star 2 on st-002
        // alone is 2.
        Assert.Equal("6,", S.GetString("s.g.st.s1", ""));
        Assert.Equal("2,", S.GetString("s.g.st.s2", ""));
        // Three stars out of nine is 33 percent.
        Assert.Equal(33, g.CalculateProgressPercentage());
        // Star 3 for st-001, read by LoadPuzzles below.
        S.SetString("s.g.st.s3", "1,");
        var h = new PackDataGroup("st", "", -1, "", 3, false, "");
        var d = h.ListChildren.ConvertAll(x => (PackDataItem)x);
        d[0].CompletedStars[2] = true; // loading only ever adds stars
        h.LoadPuzzles(S.SaveType.Local);
        Assert.False(d[0].CompletedStars[0]);
        Assert.True(d[0].Completed);
        Assert.Equal(new[] { true, true, false }, d[1].CompletedStars);
        Assert.True(d[2].Completed);
        Assert.Equal("1,", h.PuzzlesStar3.GetSaveString());
    }
}
