// Home (scene 0): launch, play, sound and vibration, options, no ads and the tester panel.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests drive the game only through Run commands and read the result back from components,
/// on-screen text and PlayerPrefs; an exception logged during the frames fails the test in Dispose
/// unless the test takes it with TakeExceptions first.
/// </summary>
public class HomeTests : GameTest
{
    /// <summary>
    /// Reads the alpha of the button's Image; the vibration button shows 1 when vibration is on and
    /// 0.4 when it is off, and the tests compare those exact floats.
    /// </summary>
    static float Alpha(GameObject button)
    {
        return button.GetComponent<Image>().color.a;
    }

    [Fact]
    public void LaunchShowsHome()
    {
        Home home = Find<Home>();
        Globals globals = Find<Globals>();
        Assert.Equal(0, EngineHost.ActiveScene);
        Assert.Contains("Authentication successful", log);
        Assert.Equal("Play", TextOf("playLabel"));
        Assert.Equal("Restore purchases", TextOf("restoreLabel"));
        // A new random name shows, and is not saved before Play or Shop.
        Assert.Matches("^Racer[0-9]+$", home.inputField.text);
        // GetString gives "" for a key never set, so this shows the random name was not written at
        // launch.
        Assert.Equal("", PlayerPrefs.GetString("name"));
        Assert.Equal("0", TextOf("Gems"));
        Assert.Equal("Level 1", TextOf("LevelText"));
        // Points within the level over the points that level needs: with 0 points, level 1 needs
        // 100.
        Assert.Equal("0 / 100", TextOf("LevelPoints"));
        Assert.True(home.volumeOn.gameObject.activeSelf);
        Assert.False(home.volumeOff.gameObject.activeSelf);
        Assert.False(AudioListener.pause);
        Assert.Equal(1f, Alpha(home.vibrationButton));
        Assert.False(home.TestBG.activeSelf);
        // The free skin and the first map are owned; the first map is selected.
        Assert.Equal(1, PlayerPrefs.GetInt("1"));
        Assert.Equal(1, PlayerPrefs.GetInt("icy"));
        Assert.Equal(new List<bool> { true, false, false, false, false, false }, globals.isMapSelected);
        // ToHtmlStringRGB rounds each channel to a byte and leaves alpha out, so only the RGB of
        // the colour is compared.
        Assert.Equal("2873FF", ColorUtility.ToHtmlStringRGB(globals.playersActualColor));
        Assert.False(globals.oneVsOneModeSelected);
        Assert.False(globals.isTurkeyChosen);
    }

    [Fact]
    public void LaunchRestoresSavedState()
    {
        // The values are written before Relaunch, which resets the engine and reloads scene 0 but
        // keeps PlayerPrefs, so Home and Globals read them as they start.
        PlayerPrefs.SetString("name", "Ana");
        PlayerPrefs.SetInt("gems", 42);
        PlayerPrefs.SetInt("points", 250);
        // Both flags store 1 for off: "volume" 1 pauses the listener and shows volumeOff, and
        // "vibration" 1 gives the button alpha 0.4.
        PlayerPrefs.SetInt("volume", 1);
        PlayerPrefs.SetInt("vibration", 1);
        PlayerPrefs.SetInt("race", 3);
        PlayerPrefs.SetInt("skinSelected", 2);
        PlayerPrefs.SetInt("mapSelected", 1);
        PlayerPrefs.SetString("savedColor", "FF4B4B");
        PlayerPrefs.SetInt("indexOfColor", 1);
        PlayerPrefs.SetInt("numberOfPlayers", 2);
        PlayerPrefs.SetInt("turkeyChosen", 1);
        Relaunch();

        Home home = Find<Home>();
        Globals globals = Find<Globals>();
        Assert.Equal("Ana", home.inputField.text);
        Assert.Equal("42", TextOf("Gems"));
        // Worked example: 250 points, less the 100 that level 1 needs, leaves 150 of level 2's
        // 200, so the text is "150 / 200" and the fill is 150 / 200 = 0.75.
        Assert.Equal("Level 2", TextOf("LevelText"));
        Assert.Equal("150 / 200", TextOf("LevelPoints"));
        Assert.Equal(0.75f, home.progressLineFillNew.fillAmount);
        Assert.True(AudioListener.pause);
        Assert.False(home.volumeOn.gameObject.activeSelf);
        Assert.True(home.volumeOff.gameObject.activeSelf);
        Assert.Equal(0.4f, Alpha(home.vibrationButton));
        Assert.Equal(3, globals.numberOfRace);
        Assert.Equal(2, globals.referenceNumberOfSkinSelected);
        Assert.Equal(1, globals.referenceNumberOfMapSelected);
        Assert.Equal("FF4B4B", ColorUtility.ToHtmlStringRGB(globals.playersActualColor));
        Assert.Equal(1, globals.indexOfColorChosen);
        // A saved "numberOfPlayers" of 2 shows up as one-versus-one mode.
        Assert.True(globals.oneVsOneModeSelected);
        Assert.True(globals.isTurkeyChosen);
    }

    [Fact]
    public void PlaySavesNameAndLoadsRace()
    {
        // "type" fills the named input field and "click" presses the named button; the scene index
        // is 1 at once, and the test waits 0.1 s before it looks for the race's Manager.
        Run("type NameInput Zoe", "click GoToPlay");
        Assert.Equal(1, EngineHost.ActiveScene);
        Assert.Equal("Zoe", PlayerPrefs.GetString("name"));
        Assert.Equal("Zoe", Find<Globals>().nameOfPlayer);
        Run("wait 0.1");
        Assert.NotNull(Find<Manager>());
    }

    [Fact]
    public void SoundAndVibrationSwitchAndSave()
    {
        Home home = Find<Home>();
        Run("click VolumeOnOff");
        // The first click mutes, writing 1 and pausing the listener; the second click writes 0 and
        // resumes, so each click flips the saved flag.
        Assert.Equal(1, PlayerPrefs.GetInt("volume"));
        Assert.True(AudioListener.pause);
        Assert.True(home.volumeOff.gameObject.activeSelf);
        Assert.False(home.volumeOn.gameObject.activeSelf);
        Run("click VolumeOnOff");
        Assert.Equal(0, PlayerPrefs.GetInt("volume"));
        Assert.False(AudioListener.pause);
        Assert.True(home.volumeOn.gameObject.activeSelf);
        Assert.False(home.volumeOff.gameObject.activeSelf);

        Run("click VibrationOnOff");
        Assert.Equal(1, PlayerPrefs.GetInt("vibration"));
        Assert.Equal(0.4f, Alpha(home.vibrationButton));
        // Switching vibration off logs no "Vibrate", while switching it back on does.
        Assert.DoesNotContain("Vibrate", log);
        Run("click VibrationOnOff");
        Assert.Equal(0, PlayerPrefs.GetInt("vibration"));
        Assert.Equal(1f, Alpha(home.vibrationButton));
        Assert.Contains("Vibrate", log);
    }

    [Fact]
    public void OptionsMenuOpensClosesAndReversesMidway()
    {
        // The AnimationState's speed gives the direction (1 forward, -1 backward) and its time
        // gives the place in the clip.
        Animation animation = Find<Home>().optionsButton.GetComponent<Animation>();
        AnimationState clip = animation["OpenCloseOptions"];
        Run("click OpenCloseOptions");
        Assert.True(animation.isPlaying);
        Assert.Equal(1f, clip.speed);
        Assert.Contains("Open", log);
        // The wait of 1.1 s is long enough for the clip to finish, as the isPlaying check that
        // follows shows.
        Run("wait 1.1");
        Assert.False(animation.isPlaying);

        // Closing plays the clip backwards from its end.
        Run("click OpenCloseOptions");
        Assert.True(animation.isPlaying);
        Assert.Equal(-1f, clip.speed);
        Assert.True(clip.time > 0.9f);
        Assert.Contains("Close", log);
        Run("wait 1.1");
        Assert.False(animation.isPlaying);

        // A tap while it plays turns it round where it is, without logging a new open or close.
        Run("click OpenCloseOptions", "wait 0.5");
        // Cleared so that only the entries from the reversing tap are checked.
        log.Clear();
        Run("click OpenCloseOptions");
        Assert.True(animation.isPlaying);
        Assert.Equal(-1f, clip.speed);
        Assert.InRange(clip.time, 0.4f, 0.6f);
        Assert.DoesNotContain("Open", log);
        Assert.DoesNotContain("Close", log);
    }

    [Fact]
    public void NoAdsPurchaseDeclinedThenApproved()
    {
        string product = CompleteProject.Purchaser.kProductIDNonConsumable;
        // Before ApproveNextPurchase is called, a purchase is declined: the failure is logged with
        // PaymentDeclined and "NoAds" stays 0.
        Run("click NoAdsPurchase");
        Assert.Contains("OnPurchaseFailed: FAIL. Product: '" + product + "', PurchaseFailureReason: PaymentDeclined", log);
        Assert.Equal(0, PlayerPrefs.GetInt("NoAds"));
        Run("click RestorePurchases");
        // Matched by its start because the logged line goes on past this text.
        Assert.Contains(log, line => line.StartsWith("RestorePurchases FAIL. Not supported on this platform."));

        // Lets only the next purchase pass, which logs PASS and saves "NoAds" as 1.
        StoreStandIn.ApproveNextPurchase();
        Run("click NoAdsPurchase");
        Assert.Contains("ProcessPurchase: PASS. Product: '" + product + "'", log);
        Assert.Equal(1, PlayerPrefs.GetInt("NoAds"));

        Run("click GoToPlay", "wait 0.1");
        Manager race = Find<Manager>();
        log.Clear();
        // Restart reloads scene 1, and a different Manager instance proves the reload; with
        // "NoAds" saved, no ad line is logged during it.
        Run("call Manager.Restart", "wait 0.1");
        Assert.Equal(1, EngineHost.ActiveScene);
        Assert.NotSame(race, Find<Manager>());
        Assert.DoesNotContain(log, line => line.StartsWith("Ad stand-in"));
    }

    [Fact]
    public void TesterPanelOpensAfterFiveSecondHoldAndSwitchesTabs()
    {
        TestApp test = Find<TestApp>();
        // A hold on the screen, or a shorter one on a button, does not open it.
        Run("press", "wait 5.1", "release");
        Assert.False(test.testPanel.activeSelf);
        Run("press OpenCloseOptions", "wait 4.9");
        Assert.False(test.testPanel.activeSelf);
        Run("wait 0.2");
        Assert.True(test.testPanel.activeSelf);
        Run("release");

        // Each tab button shows its own group and hides the others.
        Run("click GoToCameraGroup");
        Assert.True(test.cameraGroup.activeSelf);
        Assert.False(test.othersGroup.activeSelf);
        Assert.False(test.backgroundGroup.activeSelf);
        Run("click GoToMapSelectionGroup");
        Assert.True(test.mapSelectionGroup.activeSelf);
        Assert.False(test.cameraGroup.activeSelf);
    }

    [Fact]
    public void TesterCloseAppliesFieldsAndReloadsHome()
    {
        Home before = Find<Home>();
        TestApp test = Find<TestApp>();
        // "call" runs OpenTestApp directly, skipping the hold; each group is opened before its
        // fields are typed or toggled, and CloseButton then applies all the fields and reloads
        // Home.
        Run("call TestApp.OpenTestApp",
            "click GoToBackgroundGroup", "type homeBGColorInput #FF0000",
            "click GoToProgressionGroup", "type playerPointsInput 250",
            "click GoToCameraGroup", "type startCameraZoomInput 9.5",
            "click GoToNoUIGroup", "toggle showLeaderboardToggle off",
            "click GoToMapSelectionGroup", "toggle meadowMapToggle on",
            "click GoToOthersGroup", "toggle UnlockAllMapsAndSkinsToggle on",
            "click CloseButton", "wait 0.1");

        Home home = Find<Home>();
        Assert.Equal(0, EngineHost.ActiveScene);
        // A different Home instance shows that scene 0 was loaded again, not just that the panel
        // was hidden.
        Assert.NotSame(before, home);
        Assert.True(home.TestBG.activeSelf);
        // The typed "#FF0000" reaches the background Image and is read back without its leading
        // '#'.
        Assert.Equal("FF0000", ColorUtility.ToHtmlStringRGB(home.TestBG.GetComponent<Image>().color));
        Assert.Equal(250, PlayerPrefs.GetInt("points"));
        Assert.Equal("Level 2", TextOf("LevelText"));
        Assert.Equal("150 / 200", TextOf("LevelPoints"));
        // test is the TestApp found before the close, so zoom and the two flags are read from that
        // instance.
        Assert.Equal(9.5f, test.zoom);
        Assert.False(test.leaderBoardIsOn);
        Assert.True(test.progressBarIsOn);
        // Unlock all saves every skin and map and 999 wins; the map toggles then pick meadow only.
        Assert.Equal(999, PlayerPrefs.GetInt("numberOfWins"));
        Assert.Equal(1, PlayerPrefs.GetInt("3"));
        Assert.Equal(1, PlayerPrefs.GetInt("beach"));
        Assert.Equal(new List<bool> { false, false, true, false, false, false }, Find<Globals>().isMapSelected);
    }

    [Fact]
    public void TesterResetClearsProgress()
    {
        // Progress is seeded and the game relaunched so that the reset starts from non-zero
        // values, as the next checks confirm.
        PlayerPrefs.SetInt("points", 250);
        PlayerPrefs.SetInt("gems", 80);
        PlayerPrefs.SetInt("numberOfWins", 4);
        PlayerPrefs.SetInt("firstRace", 1);
        PlayerPrefs.SetInt("2", 1);
        PlayerPrefs.SetInt("turkeyChosen", 1);
        Relaunch();
        Assert.Equal("80", TextOf("Gems"));
        Assert.True(Find<Globals>().isTurkeyChosen);

        Run("call TestApp.OpenTestApp", "click ResetButton", "wait 0.1");
        Assert.Equal(0, EngineHost.ActiveScene);
        Assert.Equal("0", TextOf("Gems"));
        Assert.Equal("Level 1", TextOf("LevelText"));
        foreach (string key in new[] { "points", "gems", "numberOfWins", "firstRace", "2", "turkeyChosen" })
        {
            // The default of -1 would come back for a deleted key, so reading 0 means the reset
            // writes 0 to each of these keys.
            Assert.Equal(0, PlayerPrefs.GetInt(key, -1));
        }
        Assert.False(Find<Globals>().isTurkeyChosen);
    }

    [Fact]
    public void TesterBadNumberStopsClose()
    {
        Home home = Find<Home>();
        TestApp test = Find<TestApp>();
        // Points are typed before the bad x offset, and "abc" makes Close throw FormatException
        // partway through.
        Run("call TestApp.OpenTestApp", "click GoToProgressionGroup", "type playerPointsInput 300",
            "click GoToCameraGroup", "type xPositionOffsetInput abc", "click CloseButton", "wait 0.1");

        // Taking the exceptions here keeps Dispose from failing the test on this expected error.
        List<string> errors = TakeExceptions();
        Assert.Single(errors);
        Assert.StartsWith("FormatException", errors[0]);
        // The panel closed, but the steps after the bad field did not run and nothing reloaded.
        Assert.False(test.testPanel.activeSelf);
        // Points are still 0 even though 300 was typed, so saving the points is among the steps
        // that never ran.
        Assert.Equal(0, PlayerPrefs.GetInt("points"));
        Assert.Same(home, Find<Home>());
    }
}
