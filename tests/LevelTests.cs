/*
 * Checks level flow through GameplayManager: finishing a level, sharing screenshots, the level
 * menu, going back to the menu, level selection, hints, dialogue and settings. Each test starts
 * 4.6 seconds into the scene through Launch, and Wait advances play time, so the checks between
 * waits pin down when each delayed step happens. Play starts a level directly, while call commands
 * run a named method of a scene object. Saved progress is read back through PlayerPrefs.
 */
using System.Linq;
using AutoLocalization;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    public LevelTests()
    {
        Launch();
    }

    void Play(int levelId)
    {
        Game.StartLevel(levelId, true);
    }

    [Fact]
    public void StoryModeSharesThenShowsTheMenuThenStartsTheNextLevel()
    {
        Play(101);
        Game.GameLevelTopDialogueText.text = "Ouch";
        Game.CurrentGameLevel.LevelFinished = true;
        Do("call GameplayManager CaptureSharingSreenShoot");
        Do("call GameplayManager GoToNextLevel 101 1");

        // With a screenshot taken, the screenshot panel appears between 2.4 and 2.6 seconds after
        // GoToNextLevel, with controls off meanwhile.
        Wait(2.4);
        Assert.False(Game.ScreenshootSpritePanelGameObject.activeSelf);
        Assert.False(Clips.EnableControl);
        Wait(0.2);
        Assert.True(Game.ScreenshootSpritePanelGameObject.activeSelf);
        // Showing the screenshot also turns off the fear TV effect and clears the top dialogue.
        Assert.False(Game.FearTvEffect.enabled);
        Assert.Equal(string.Empty, Game.GameLevelTopDialogueText.text);

        // By 5.6 seconds the menu shows 101 visible and 105 hidden, and progress is saved: 102
        // newest played, 101 beaten.
        Wait(3);
        var screen = Screenful();
        Assert.Contains("LevelMenuItem101: \"Tickle\" alpha 1.00", screen);
        Assert.Contains("LevelMenuItem102: \"Surprise\"", screen);
        Assert.Contains("LevelMenuItem105: \"Giggle\" alpha 0.00", screen);
        Assert.Equal(102, PlayerPrefs.GetInt("NewestLevelPlayed"));
        Assert.Equal(101, PlayerPrefs.GetInt("LevelBeated"));

        // At 7.6 seconds story mode has moved on to 102 with the menu button and controls back.
        Wait(2);
        Assert.Equal(102, Game.CurrentGameLevel.LevelId);
        Assert.True(Game.CurrentGameLevel.InStoryMode);
        Assert.True(Game.AskBackToMenuButton.activeSelf);
        Assert.True(Clips.EnableControl);
    }

    [Fact]
    public void TheBackToMenuButtonIsHiddenOnTheExcludedLevelsAndInTrailerMode()
    {
        // These level ids hide the back-to-menu button; 201 shows it unless trailer mode is
        // toggled on.
        foreach (var id in new[] { 0, 1000, 105, 405, 504, 502, 106 })
        {
            Play(id);
            Assert.False(Game.AskBackToMenuButton.activeSelf);
        }
        Play(201);
        Assert.True(Game.AskBackToMenuButton.activeSelf);

        Do("call GameplayManager ToogleTrailerMode");
        Play(201);
        Assert.False(Game.AskBackToMenuButton.activeSelf);
    }

    [Fact]
    public void AfterTheLastLevelComesTheFirst()
    {
        Play(1000);
        Do("call GameplayManager GoToNextLevel 1000 0");
        // Level 1000 pauses, but waits for no screenshot and offers no sharing.
        Wait(1.6);
        Assert.True(Game.LevelMenu.Panel.activeSelf);
        Assert.False(Game.ScreenshootSpritePanelGameObject.activeSelf);
        Wait(2);
        // 3.6 seconds after the call, the level after 1000 is level 0.
        Assert.Equal(0, Game.CurrentGameLevel.LevelId);
    }

    [Fact]
    public void ALevelWithoutScreenshotWaitsTwoSecondsForOneAndLevelZeroNotAtAll()
    {
        Play(201);
        Do("call GameplayManager GoToNextLevel 201 0");
        // Without a screenshot the menu is still closed at 3.4 seconds and no screenshot panel
        // appears at 3.6; the menu is open by 6.6.
        Wait(1.5 + 1.9);
        Assert.False(Game.LevelMenu.Panel.activeSelf);
        Wait(0.2);
        Assert.False(Game.ScreenshootSpritePanelGameObject.activeSelf);
        Wait(3);
        Assert.True(Game.LevelMenu.Panel.activeSelf);

        Play(0);
        // Level 0 opens the menu within 0.1 seconds.
        Do("call GameplayManager GoToNextLevel 0 0");
        Wait(0.1);
        Assert.True(Game.LevelMenu.Panel.activeSelf);
    }

    [Fact]
    public void BackToMenuQuitsTheLevelForLevelZeroWithoutSharing()
    {
        Play(201);
        Do("call GameplayManager CaptureSharingSreenShoot");
        // AskBackToMenu toggles the confirmation panel; NoBackToMenu closes it.
        Do("call GameplayManager AskBackToMenu");
        Assert.True(Game.BackToMenuPanel.activeSelf);
        Do("call GameplayManager AskBackToMenu");
        Assert.False(Game.BackToMenuPanel.activeSelf);
        Do("call GameplayManager AskBackToMenu");
        Do("call GameplayManager NoBackToMenu");
        Assert.False(Game.BackToMenuPanel.activeSelf);

        // Quitting from 201 returns to level 0 outside story mode within 2.1 seconds, showing
        // neither the screenshot panel nor the menu, though a screenshot was captured.
        Do("call GameplayManager BackToMenu");
        Assert.True(Game.CurrentGameLevel.QuittedFromLevel);
        Wait(2.1);
        Assert.Equal(0, Game.CurrentGameLevel.LevelId);
        Assert.False(Game.CurrentGameLevel.InStoryMode);
        Assert.False(Game.ScreenshootSpritePanelGameObject.activeSelf);
        Assert.False(Game.LevelMenu.Panel.activeSelf);
    }

    [Fact]
    public void AFinishedLevelRefusesTheMenu()
    {
        Play(201);
        // Once LevelFinished is set, neither asking nor confirming leaves level 201 or shows the
        // panel.
        Game.CurrentGameLevel.LevelFinished = true;
        Do("call GameplayManager AskBackToMenu");
        Do("call GameplayManager BackToMenu");
        Wait(2.1);
        Assert.False(Game.BackToMenuPanel.activeSelf);
        Assert.Equal(201, Game.CurrentGameLevel.LevelId);
    }

    [Fact]
    public void LevelSelectionTakesTwoClicksOnABeatenLevel()
    {
        // With 101 saved as beaten, its button is active and 102's is not.
        PlayerPrefs.SetInt("LevelBeated", 101);
        Play(201);
        Do("call LevelSelectionPanel ShowPanel");
        Assert.True(Named("Level101Button").GetComponent<UnityEngine.UI.Button>().interactable);
        Assert.False(Named("Level102Button").GetComponent<UnityEngine.UI.Button>().interactable);

        // Clicking the inactive 102 does nothing; the first click on 101 only shows its title, and
        // the second quits to it within 2.4 seconds.
        Do("click Level102Button");
        Do("click Level101Button");
        Assert.Equal("Tickle", Game.LevelSelectionPanel.LevelTitleText.text);
        Assert.Equal(201, Game.CurrentGameLevel.LevelId);

        Do("click Level101Button");
        Assert.True(Game.CurrentGameLevel.QuittedFromLevel);
        Wait(2.4);
        Assert.Equal(101, Game.CurrentGameLevel.LevelId);
        Assert.False(Game.LevelSelectionPanel.Panel.activeSelf);
    }

    [Fact]
    public void LevelSelectionRules()
    {
        // Trailer mode makes every button clickable.
        Game.TrailerMode = true;
        Do("call LevelSelectionPanel ShowPanel");
        Assert.True(Named("Level1000Button").GetComponent<UnityEngine.UI.Button>().interactable);
        Game.TrailerMode = false;

        // Clicks while the level finishes, or after the panel closed, do nothing.
        Do("click Level0Button");
        Game.CurrentGameLevel.LevelFinished = true;
        Do("click Level0Button");
        Assert.False(Game.CurrentGameLevel.QuittedFromLevel);
        Game.CurrentGameLevel.LevelFinished = false;

        Do("call LevelSelectionPanel HidePanel");
        // After HidePanel a click neither quits nor reopens the panel.
        Do("click Level0Button");
        Wait(2.4);
        Assert.False(Game.CurrentGameLevel.QuittedFromLevel);
        Assert.False(Game.LevelSelectionPanel.Panel.activeSelf);
    }

    [Fact]
    public void HintsShowForTheCurrentLevelOnlyAndRefreshWhereTheyShow()
    {
        Play(201);
        Do("call GameplayManager HideHintText");
        // A hint for a level other than the current 201 is not shown.
        Do("call GameplayManager ShowHintText 305");
        Wait(1);
        Assert.Equal(string.Empty, Game.LevelHintText.text);

        // Level 101 uses the default hint, level 0's.
        Play(101);
        // The new level's hint appears between 0.4 and 0.6 seconds after it starts.
        Wait(0.4);
        Assert.Equal(string.Empty, Game.LevelHintText.text);
        Wait(0.2);
        Assert.Equal("Touch the fur to clip it", Game.LevelHintText.text);

        Do("call GameplayManager HideHintText");
        // HideHintText clears the shadow text too and turns off ShouldShowHint.
        Assert.Equal(string.Empty, Game.LevelHintTextShadow.text);
        Assert.False(Game.CurrentGameLevel.ShouldShowHint);

        Play(0);
        Wait(1);
        Do("call GameplayManager SetGameLanguage 1");
        // RefreshHintText rewrites the showing hint in the newly set language, while a hidden hint
        // stays empty.
        Do("call GameplayManager RefreshHintText");
        Assert.Equal("触摸毛发来夹住它", Game.LevelHintText.text);

        Do("call GameplayManager HideHintText");
        Do("call GameplayManager RefreshHintText");
        Assert.Equal(string.Empty, Game.LevelHintText.text);
    }

    [Fact]
    public void DialogueShowsAfterTheFadeAndPlaysItsVoice()
    {
        Do("call GameplayManager ShowFullScreenDialogue Hello there");
        Assert.Equal(string.Empty, Game.FullScreenDialogueText.text);
        // The dialogue text stays empty until the fade has run for 0.5 seconds.
        Wait(0.5);
        Assert.Equal("Hello there", Game.FullScreenDialogueText.text);
        Do("call GameplayManager ResetFullScreenDialogue");
        Assert.Equal(string.Empty, Game.FullScreenDialogueText.text);

        Do("call GameplayManager PlayDialoguAudio line_7");
        Assert.Contains("sound: play line_7", Said);
    }

    [Fact]
    public void SharingAScreenshotPausesUnderTheShareSheet()
    {
        Play(201);
        // The capture waits for its argument: nothing after one frame, a 1920-pixel-high texture
        // after 0.5 seconds, and a second capture keeps that texture.
        Do("call GameplayManager CaptureSharingSreenShoot 0.5");
        Engine.Frame();
        Assert.Null(Game.CurrentGameLevel.SharingTexture);
        Wait(0.5);
        var texture = Game.CurrentGameLevel.SharingTexture;
        Assert.Equal(1920, texture.height);
        Do("call GameplayManager CaptureSharingSreenShoot");
        Wait(0.1);
        Assert.Same(texture, Game.CurrentGameLevel.SharingTexture);

        Do("call GameplayManager PromptSharingWindow");
        // A click while the window fades in does nothing; after 1.1 seconds the title is shown and
        // the next click opens the share sheet.
        Do("click ScreenshootButton");
        Assert.DoesNotContain("share sheet", Said);
        Wait(1.1);
        Assert.Contains("ScreenshootTitleText: \"Share this feeling\" alpha 1.00", Screenful());

        Do("click ScreenshootButton");
        // Time is paused while the share sheet is up and resumes on the next frame.
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("share sheet: \"Rain - Clip, pull and comfort the fluffy friend through every feeling.\" with a 1080x1920 image", Said);
        Assert.Contains("analytics: SocialShare levelId=201", Said);
        Engine.Frame();
        Assert.Equal(1f, Time.timeScale);

        // 4.3 seconds later the panel is closed and its button disabled.
        Wait(4.3);
        Assert.False(Game.ScreenshootSpritePanelGameObject.activeSelf);
        Assert.False(Game.ScreenshootButton.interactable);
    }

    [Fact]
    public void SettingsAreSavedAndShown()
    {
        Do("call GameplayManager ToogleVibrationSetting");
        // The toggle saves 1 under CannotVibrate and shows the off sprite.
        Assert.Equal(1, PlayerPrefs.GetInt("CannotVibrate"));
        Assert.Same(Game.VibrationOffSprite, Game.VibrationButtonImage.sprite);

        Game.LanguageSettingPanel.gameObject.SetActive(true);
        Do("call GameplayManager SetGameLanguage 1");
        // Choosing a language closes the panel, saves the choice and changes the cover words at
        // once.
        Assert.False(Game.LanguageSettingPanel.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentLanguageSetting"));
        Assert.Equal("你好", GameConstant.GetLevelCoverWord(0));
        Do("call GameplayManager SetGameLanguage 3");
        Assert.Equal("Hello", GameConstant.GetLevelCoverWord(0));

        Do("call GameplayManager ShowVoiceoverPanel");
        Assert.True(Game.VoiceoverPanel.activeSelf);
        // Cantonese maps to ChineseTrad and Putonghua to ChineseTw, and the Cantonese choice
        // closes the panel.
        Do("call GameplayManager SelectCantoneseVoiceover");
        Assert.Equal(AvailableLanguage.ChineseTrad, LocalizationData.Entity.CurrentLanguage);
        Assert.False(Game.VoiceoverPanel.activeSelf);
        Assert.Contains("onHide called", Said);
        Do("call GameplayManager SelectPuTongHuaVoiceover");
        Assert.Equal(AvailableLanguage.ChineseTw, LocalizationData.Entity.CurrentLanguage);
        Assert.Equal(1, PlayerPrefs.GetInt("VoiceOver"));

        Do("call GameplayManager ToogleTrailerMode");
        Assert.False(Game.GameTitleText.gameObject.activeSelf);

        // The mainland check follows PreciseLocale.Region: false for US, true for CN.
        Assert.False(Game.IsMainLandChinaRegion());
        PreciseLocale.Region = "CN";
        Assert.True(Game.IsMainLandChinaRegion());
    }
}
