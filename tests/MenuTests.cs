/*
 * Opens the game into its menu through Play and presses its buttons and Escape. Each test checks
 * which canvas groups show, what the prefs file holds, which scene loads, and the lines the ad and
 * Android stubs print for each call.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void OpeningTheMenuResetsTheGameShowsAdsAndGetsThePlugin()
    {
        // These stale values are set before the menu opens. The menu is expected to put level back
        // to 1 and numEnemy to 0, and, with toastExample null, to fetch the plugin again and print
        // its setContext call.
        MenuScript.toastExample = null;
        SpawEnemy.level = 9;
        SpawEnemy.numEnemy = 40;
        using var play = new Play();
        Assert.Equal("menu", Engine.scene);
        Assert.Equal(1, SpawEnemy.level);
        Assert.Equal(0, SpawEnemy.numEnemy);
        // Opening the menu must bring the banner and then an interstitial's load, show and load,
        // in that order.
        Assert.Contains("ad: addBanner(AUTOMATIC, TOP)\nad: loadAd()\nad: showAd()\nad: loadAd()\n", play.Output.Replace("\r", ""));
        Assert.Contains("android: com.plugins.lanronix.ToastExample.setContext(com.unity3d.player.UnityPlayer.currentActivity)", play.Output);
        Assert.False(Play.Shown("Loading") || Play.Shown("GroupQuestion") || Play.Shown("GroupQuitDialog") || Play.Shown("ImageHelp"));
    }

    [Theory]
    [InlineData("levelcurrent=4", 4)]
    [InlineData("", 1)]
    public void ContinueStartsTheSavedLevel(string saved, int level)
    {
        using var play = new Play(saved);
        play.Do("click continueGame");
        // Loading shows at once and the banner is removed; the battle scene must follow within 2
        // s.
        Assert.True(Play.Shown("Loading"));
        Assert.Contains("ad: removeBanner(TOP)", play.Output);
        play.Do("wait 2");
        Assert.Equal("scene", Engine.scene);
        Assert.Equal("Level " + level, Play.Text("Level"));
    }

    [Fact]
    public void NewGameAsksThenStartsAgainAtLevelOne()
    {
        using var play = new Play("levelcurrent=7");
        play.Do("click newGame");
        Assert.True(Play.Shown("GroupQuestion"));
        // noQuestion only closes the question, and the menu scene stays.
        play.Do("click noQuestion", "wait 1");
        Assert.False(Play.Shown("GroupQuestion"));
        Assert.Equal("menu", Engine.scene);
        // yesQuestion writes levelcurrent=1 over the saved 7 and starts level 1.
        play.Do("click newGame", "click yesQuestion");
        Assert.False(Play.Shown("GroupQuestion"));
        Assert.Equal("levelcurrent=1", File.ReadAllText(play.prefs).Trim());
        play.Do("wait 2");
        Assert.Equal("Level 1", Play.Text("Level"));
    }

    [Fact]
    public void HelpShowsAndHides()
    {
        using var play = new Play();
        play.Do("click showHelpDialog");
        Assert.True(Play.Shown("ImageHelp"));
        play.Do("click clickOverHelp");
        Assert.False(Play.Shown("ImageHelp"));
    }

    [Fact]
    public void EscapeOpensTheQuitDialogWhoseButtonsRateShowMoreGamesOrQuit()
    {
        using var play = new Play();
        play.Do("key Escape");
        Assert.True(Play.Shown("GroupQuitDialog"));
        play.Do("click rateGame");
        Assert.False(Play.Shown("GroupQuitDialog"));
        Assert.Contains("android: com.plugins.lanronix.ToastExample.rate()", play.Output);
        // In the quit dialog, yes must open more games and no must quit.
        play.Do("key Escape", "click yes");
        Assert.False(Play.Shown("GroupQuitDialog"));
        Assert.Contains("android: com.plugins.lanronix.ToastExample.moreGame(\"TORLETRO\")", play.Output);
        // Do returns false at the first command that returns false and runs none after it; the no
        // button is expected to end the run this way after calling Quit.
        Assert.False(play.Do("key Escape", "click no"));
        Assert.Contains("application: Quit()", play.Output);
    }

    [Fact]
    public void ShareAsksThePluginOnTheUiThread()
    {
        using var play = new Play();
        play.Do("click share");
        // The stub prints runOnUiThread before running the runnable, so the shareGame line must
        // follow it directly.
        Assert.Contains("runOnUiThread(runnable)\nandroid: com.plugins.lanronix.ToastExample.shareGame()", play.Output.Replace("\r", ""));
    }
}
