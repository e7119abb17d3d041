/*
 * Checks text parsing, online option parsing and small Globals helpers. Read writes a text file
 * into the resources text folder, has a new TextManager read it by name, and deletes the file even
 * if reading throws. The cache test also writes a file at PackDownloadManager's cached path. The
 * OnlineOptions test parses key=value text, then checks what was saved through the save manager
 * and what Load brings back.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using S = NorvitiaSave;

public class TextTests
{
    static TextManager Read(string name, string text, bool tryCache = false)
    {
        string file = Path.Combine(Resources.Folder, "text", name + ".txt");
        File.WriteAllText(file, text);
        var tm = new TextManager();
        try { tm.ReadFile(name, tryCache); } finally { File.Delete(file); }
        return tm;
    }

    [Fact]
    public void TextManagerParsesEntriesAndGetText()
    {
        // Keys in brackets match without regard to case. The lines up to the next key are joined
        // with CRLF, and the trailing blank line is dropped.
        var tm = Read("zz-tm", "[a]\r\nline1\r\nline2\r\n\r\n[B]\r\n{Hi} there\r\n[Tap]\r\nTap\r\n[Click]\r\nClick\r\n" +
                               "[Msg]\r\nTap here, then tap again\r\n[LAST]");
        Assert.Equal("line1\r\nline2", tm.GetText("A"));
        Assert.Equal("line1\r\nline2.", tm.GetText("a", "."));
        // The second argument is a suffix added only when the text lacks it: line2 gains a dot,
        // but there already ends in e. A {word} becomes ^c followed by the word.
        Assert.Equal("^cHi there", tm.GetText("b", "e"));
        // The last key has no lines after it, so it gives empty text, as does a missing key even
        // when a suffix is passed.
        Assert.Equal("", tm.GetText("LAST"));
        Assert.Equal("", tm.GetText("nothing", "."));
        Globals.textManager = tm;
        // The Tap and Click entries drive the rewrite of the Msg text, where each Tap becomes
        // Click and each tap becomes click.
        Globals.ReplacePcBuildText();
        Assert.Equal("Click here, then click again", tm.GetText("Msg"));
        // Two keys that differ only in case make reading throw.
        Assert.Throws<ArgumentException>(() => Read("zz-dup", "[a]\r\nx\r\n[A]\r\ny\r\n[z]"));
    }

    [Fact]
    public void TextManagerUsesOnlyALongCachedFile()
    {
        SaveTests.Fresh();
        string cached = PackDownloadManager.GetCachedPath("text/zz-c.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(cached));
        File.WriteAllText(cached, "[a]\r\ncached\r\n[z]");
        // A short cached file is ignored in favour of the bundled text. Once the cached file
        // carries ten thousand more entries, its value is used instead.
        Assert.Equal("bundled", Read("zz-c", "[a]\r\nbundled\r\n[z]", true).GetText("a"));
        File.WriteAllLines(cached, new[] { "[a]", "cached" }.Concat(Enumerable.Range(0, 10000).SelectMany(i => new[] { "[k" + i + "]", "v" })));
        Assert.Equal("cached", Read("zz-c", "[a]\r\nbundled\r\n[z]", true).GetText("a"));
    }

    [Fact]
    public void OnlineOptionsParseAndSave()
    {
        SaveTests.Fresh();
        string feed = OnlineOptions.feedurl;
        Globals.saveManager = null;
        OnlineOptions.ProcessText("showad3=7");
        Assert.Equal(7, OnlineOptions.showad3);
        Assert.False(PlayerPrefs.HasKey("s.oo.showad3")); // no save manager: not stored
        Globals.saveManager = new NorvitiaSaveManager();
        // Entries split on semicolons and newlines, with spaces trimmed. An entry without = is
        // skipped, an unparsable number gives 0, a value with a second = keeps only the text
        // before it, a later duplicate wins, and an empty value is kept.
        OnlineOptions.ProcessText("showad1=0;\r\nfeedurl = https://f/ ;bogus;numlevelsad4=abc;code=a=b;showad2=3;\nshowad2=4;nokey=1;salemessage2=");
        Assert.Equal(0, OnlineOptions.showad1);
        Assert.Equal("https://f/", OnlineOptions.feedurl);
        Assert.Equal(0, OnlineOptions.numlevelsad4);
        Assert.Equal("a", OnlineOptions.code);
        Assert.Equal(4, OnlineOptions.showad2);
        Assert.Equal("", OnlineOptions.salemessage2);
        // Null text leaves every option unchanged.
        OnlineOptions.ProcessText(null);
        Assert.Equal(4, OnlineOptions.showad2);
        OnlineOptions.showad2 = 9;
        OnlineOptions.feedurl = feed;
        // Load brings back the values saved while a save manager was set, overwriting the changes
        // just made.
        OnlineOptions.Load();
        Assert.Equal(4, OnlineOptions.showad2);
        Assert.Equal("https://f/", OnlineOptions.feedurl);
        // Shared statics are put back so later tests see the original feed and no save manager.
        OnlineOptions.feedurl = feed;
        Globals.saveManager = null;
    }

    [Fact]
    public void GlobalsDateAndUrlHelpers()
    {
        // A well-formed year-month-day integer maps to that day. A month of 13 or a seven-digit
        // value falls back to today.
        Assert.Equal(new DateTime(2024, 3, 15), Globals.GetIntDateAsDateTime(20240315));
        Assert.Equal(DateTime.Today, Globals.GetIntDateAsDateTime(20241301).Date);
        Assert.Equal(DateTime.Today, Globals.GetIntDateAsDateTime(1234567).Date);
        Assert.Equal(DateTime.Today, Globals.GetIntDateAsDateTime(Globals.GetTodaysDateAsInt()));
        // Seconds are counted from a fixed epoch and checked to within 100 seconds.
        Assert.InRange(Globals.GetDateTimeNowAsSecs() - (DateTime.Now - new DateTime(2014, 1, 1)).TotalSeconds, -100, 100);
        Assert.Equal("https://a/?u=https://b", Globals.GetHttpsUrl("http://a/?u=http://b"));
        Assert.Equal("HTTP://a", Globals.GetHttpsUrl("HTTP://a"));
        Assert.Null(Globals.GetHttpsUrl(null));
        // The name is the last segment after a slash or backslash. A trailing slash is dropped
        // first, and empty input gives empty output.
        Assert.Equal("c.jpg", Globals.ExtractWwwFilename(@"a/b\c.jpg"));
        Assert.Equal("b", Globals.ExtractWwwFilename("a/b/"));
        Assert.Equal("", Globals.ExtractWwwFilename(""));
    }
}
