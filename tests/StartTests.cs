/*
 * Tests of game start-up that set the device language, region, saved preferences or network state,
 * then call Launch and check the resulting level, language, voice-over, saved settings, screen
 * text and platform calls. Other tests check the Escape key, the vibration calls and the
 * NSOnlyObject component.
 */
using AutoLocalization;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void FirstLaunchPicksTheDeviceLanguageAndStartsLevelZeroWithItsHint()
    {
        Application.systemLanguage = SystemLanguage.ChineseSimplified;
        // Waiting before Launch shows that time alone does not start a level; level 0 appears only
        // once Launch runs.
        Wait(3.3);
        Assert.Null(Game.CurrentGameLevel);

        Launch();

        Assert.Equal(0, Game.CurrentGameLevel.LevelId);
        Assert.Equal(AvailableLanguage.ChineseSimp, LocalizationData.Entity.CurrentLanguage);
        Assert.Equal(GameplayManager.VoiceOverType.PuTongHua, Game.VoiceOver);
        // Simplified Chinese is saved as setting 1, the same number that the later-launch test's
        // setting 2 sits beside as Traditional Chinese.
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentLanguageSetting", -1));
        // The hint is checked in the dumped screen text, so it must already be localized by the
        // time Launch returns.
        Assert.Contains("LevelHintText: \"触摸毛发来夹住它\"", Screenful());
        Assert.False(Game.LaunchPanel.activeSelf);
    }

    [Fact]
    public void FirstLaunchLanguageRules()
    {
        // Traditional Chinese takes language 12; a Hong Kong region then switches to Cantonese (2).
        Application.systemLanguage = SystemLanguage.ChineseTraditional;
        Launch();
        Assert.Equal(AvailableLanguage.ChineseTw, LocalizationData.Entity.CurrentLanguage);

        // Clearing the saved preferences and reloading the scene makes the next Launch behave as a
        // first launch again.
        PlayerPrefs.DeleteAll();
        PreciseLocale.Region = "zh_HK";
        Scene.Load();
        Launch();
        Assert.Equal(AvailableLanguage.ChineseTrad, LocalizationData.Entity.CurrentLanguage);
        Assert.Equal(GameplayManager.VoiceOverType.Cantonese, Game.VoiceOver);
        // Cantonese is stored as VoiceOver 2, which is the value the later-launch test saves to
        // restore it.
        Assert.Equal(2, PlayerPrefs.GetInt("VoiceOver"));

        // A device language the game lacks falls back to English.
        PlayerPrefs.DeleteAll();
        PreciseLocale.Region = "US";
        Application.systemLanguage = SystemLanguage.Unknown;
        Scene.Load();
        Launch();
        Assert.Equal(AvailableLanguage.English, LocalizationData.Entity.CurrentLanguage);
    }

    [Fact]
    public void PlayTestVersionShowsItsPanelForTwoSecondsFirst()
    {
        Game.IsPlayTestVersion = true;
        Launch();
        Assert.True(Game.PlayTestVersionPanel.activeSelf);
        Assert.Null(Game.CurrentGameLevel);

        // After two seconds the panel is hidden and only then does level 0 start.
        Wait(2);
        Assert.False(Game.PlayTestVersionPanel.activeSelf);
        Assert.Equal(0, Game.CurrentGameLevel.LevelId);
    }

    [Fact]
    public void LaterLaunchRestoresSettingsAndTriesTheSignIn()
    {
        PlayerPrefs.SetInt("CurrentLanguageSetting", 2);
        PlayerPrefs.SetInt("VoiceOver", 2);
        PlayerPrefs.SetInt("CannotVibrate", 1);
        PlayerPrefs.SetInt("PlayedAchievementLevel", 1);
        Launch();

        Assert.Equal(AvailableLanguage.ChineseTrad, LocalizationData.Entity.CurrentLanguage);
        Assert.Equal(GameplayManager.VoiceOverType.Cantonese, Game.VoiceOver);
        Assert.True(Game.CannotVibrate);
        // The sign-in attempt is logged, yet SocialPlatformLogged stays false afterwards.
        Assert.Contains("sign-in: tried", Said);
        Assert.False(Game.SocialPlatformLogged);
        Assert.Equal(0, Game.CurrentGameLevel.LevelId);
    }

    [Fact]
    public void NoSignInWithoutANetwork()
    {
        PlayerPrefs.SetInt("CurrentLanguageSetting", 0);
        PlayerPrefs.SetInt("PlayedAchievementLevel", 1);
        // With no network, no sign-in line is logged at all, but level 0 still starts.
        Application.internetReachability = NetworkReachability.NotReachable;
        Launch();

        Assert.DoesNotContain("sign-in", Said);
        Assert.Equal(0, Game.CurrentGameLevel.LevelId);
    }

    [Fact]
    public void EscapeSendsTheAppToTheBackground()
    {
        Do("key Escape");
        Assert.Contains("moveTaskToBack(True)", Said);
    }

    [Fact]
    public void VibrationsReachTheDevice()
    {
        Do("call GameplayManager VibrateSuper");
        Do("call GameplayManager VibrateBreakHairRoot");
        Do("call GameplayManager VibrateDeviceLight");
        Do("call GameplayManager VibrateDeviceMedium");
        Do("call GameplayManager VibrateDeviceHeavy");
        // The five calls must log these lines in this order, and carriage returns are stripped so
        // the match ignores line-ending style.
        Assert.Contains("vibrate\nhaptic: Warning\nhaptic: LightImpact\nhaptic: MediumImpact\nhaptic: HeavyImpact", Said.Replace("\r", ""));
    }

    [Fact]
    public void NSOnlyObjectHidesItselfUnlessReversed()
    {
        var ns = Named("NSOnlyObject");
        // The object starts inactive, but setting Reversed and activating it keeps it active.
        Assert.False(ns.activeSelf);

        ns.GetComponent<NSOnlyObject>().Reversed = true;
        ns.SetActive(true);
        Assert.True(ns.activeSelf);
    }
}
