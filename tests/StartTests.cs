/*
 * Drives the game end to end through the Run and Game test helpers. Run.Fresh starts with nothing
 * saved and Run.Restart starts again on what the last run saved. Run.Do feeds scripted presses,
 * taps, slider sets, keys and resizes, and Game.Show returns the current scene as text, which the
 * tests search for behaviour names and labels. Globals and SceneMain.Instance are read between
 * steps to check state that the shown text does not carry.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstLaunchShowsTheTutorialMessageAndLaterLaunchesTheMenu()
    {
        // With nothing saved, startup shows the tutorial message. After Restart, the same startup
        // opens the game menu instead.
        Run.Fresh();
        string first = Game.Show();
        Assert.Contains("[StartupBehaviour]", first);
        Assert.Contains("LabelTutorialMessage", first);
        Run.Restart();
        string later = Game.Show();
        Assert.Contains("[StartupBehaviour]", later);
        Assert.Contains("[GameMenuBehaviour]", later);
        Assert.DoesNotContain("LabelTutorialMessage", later);
    }

    [Fact]
    public void GoalsListShowsProgressObtainedMarksAndStars()
    {
        Run.Fresh();
        // Progress and stars are set before the goal list is opened, so its labels are built from
        // them. With 3 completed puzzles, the goal needing 5 should read 3 / 5.
        Globals.goalManager.NumCompletedPuzzles = 3;
        Globals.options.StarsCount = 4;
        Goal five = Globals.goalManager.ListGoals.Find(g => g.GoalProgress == Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES && g.GoalValue == 5);
        // Only the first goal is marked obtained, so only its obtained sprite should be active and
        // the second's stays hidden.
        Globals.goalManager.ListGoals[0].Obtained = true;
        Run.Do("press GameMenuBehaviour.ButtonGoals");
        string shown = Game.Show();
        Assert.Contains("[GoalList]", shown);
        Assert.Contains("LabelStars: 4", shown);
        Assert.Contains("3 / 5", five.GoalItem.LabelGoalProgress.text);
        Assert.True(Globals.goalManager.ListGoals[0].GoalItem.SpriteObtained.gameObject.activeSelf);
        Assert.False(Globals.goalManager.ListGoals[1].GoalItem.SpriteObtained.gameObject.activeSelf);
    }

    [Fact]
    public void OptionsChangeVolumesCheckboxesLanguageBackgroundPieceSetAndSurviveARestart()
    {
        Run.Fresh();
        var log = new List<string>();
        // Messages are logged here so the privacy policy button can be checked by its OpenURL log
        // line.
        Application.logMessageReceived += (m, s, t) => log.Add(m);
        bool showTime = Globals.options.ShowTime;
        // Toggling the large puzzle area opens a message box, and the next step's Button1 closes
        // it.
        Run.Do("press SceneMain.ButtonMenu", "press GameMenuBehaviour.ButtonOptions", "tap ToggleLargePuzzleArea");
        Assert.Contains("Start a new puzzle to see puzzle area size changes.", Game.Show());
        // The music slider at 0.3 must reach both the options and the music audio source. A sound
        // value of 0.02 is expected to end up stored as 0.
        Run.Do("press MessageBoxBehaviour.Button1", "set ScollBarMusic 0.3", "set ScollBarSound 0.02", "tap ToggleTime",
               "tap PieceSet2", "tap ScBackground-02", "press SceneMain.ButtonMenu", "press GameMenuBehaviour.ButtonOptions", "press OptionsBehaviour.ButtonLanguage");
        Assert.Contains("[MessageBoxBehaviour]", Game.Show());
        // Button1 on the language box switches the text to the language whose LANGUAGENAME reads
        // Suomi.
        Run.Do("press MessageBoxBehaviour.Button1", "press OptionsBehaviour.ButtonPrivacyPolicy", "key Escape");
        Assert.Equal(0.3f, Globals.options.MusicVolume, 3);
        Assert.Equal(0.3f, SceneMain.Instance.TheMusicPlayer.AudioSourceMusic.volume, 3);
        Assert.Equal(0f, Globals.options.SoundVolume);
        Assert.NotEqual(showTime, Globals.options.ShowTime);
        Assert.Equal("ScBackground-02", Globals.options.Background);
        Assert.Equal(2, Globals.options.PieceSet);
        Assert.Equal("Suomi", Globals.textManager.GetText("LANGUAGENAME"));
        Assert.Contains(log, m => m.StartsWith("OpenURL http"));
        Run.Do("press OptionsBehaviour.ButtonHelp");
        Assert.Contains("[HelpBehaviour]", Game.Show());
        // A star is set to completed by hand so that confirming the puzzle reset can be seen to
        // clear it.
        PackDataItem done = (PackDataItem)SceneMain.Instance.ThePacksBehaviour.ListAvailablePackData[0].ListChildren[0];
        done.CompletedStars[0] = true;
        Run.Do("key Escape", "press OptionsBehaviour.ButtonResetPuzzles", "press MessageBoxBehaviour.Button1");
        Assert.False(done.CompletedStars[0]);

        // Each option changed above, language included, must be read back from the save after a
        // restart.
        Run.Restart();
        Assert.Equal(0.3f, Globals.options.MusicVolume, 3);
        Assert.NotEqual(showTime, Globals.options.ShowTime);
        Assert.Equal("ScBackground-02", Globals.options.Background);
        Assert.Equal(2, Globals.options.PieceSet);
        Assert.Equal("Suomi", Globals.textManager.GetText("LANGUAGENAME"));
    }

    [Fact]
    public void EscapeWalksBackAndAResizeLaysTheScreenOutAgain()
    {
        Run.Fresh();
        // Restarting after a fresh start gets past the tutorial message, so the menu buttons can
        // be reached.
        Run.Restart();
        Run.Do("press GameMenuBehaviour.ButtonGoals", "key Escape");
        string shown = Game.Show();
        Assert.DoesNotContain("[GoalList]", shown);
        Assert.Contains("[StartupBehaviour]", shown);
        // Escape must close the language message box as well as the goal list.
        Run.Do("press SceneMain.ButtonMenu", "press GameMenuBehaviour.ButtonOptions", "press OptionsBehaviour.ButtonLanguage", "key Escape");
        Assert.DoesNotContain("[MessageBoxBehaviour]", Game.Show());
        var log = new List<string>();
        Application.logMessageReceived += (m, s, t) => log.Add(m);
        // The camera width is read before resizing. A different width afterwards shows that the
        // screen was laid out again.
        float width = SceneMain.Instance.tk2dCameraGame.ScreenExtents.width;
        Run.Do("resize 900 1000", "resize 800 1000"); // the first size change after start is ignored
        Assert.Contains(log, m => m.EndsWith("Resized window."));
        Assert.NotEqual(width, SceneMain.Instance.tk2dCameraGame.ScreenExtents.width);
    }
}
