/*
 * Coordinates a level-based game from one scene object. On Start it fades out the launch panel and
 * builds a font map per language. It then restores or derives vibration, language and voice-over
 * settings from PlayerPrefs and the device, and starts level 0. StartLevel replaces
 * CurrentGameLevel with a fresh prefab copy. The GoToSpecificLevel coroutine drives every
 * transition: it waits, clears camera effects, may show a screenshot-sharing window, then hands
 * off to the story menu or the level-selection fade. Most visible changes run through DOTween
 * fades whose completion callbacks do the real text swap or deactivation, so state often changes
 * only after a tween ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AutoLocalization;
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using MoreMountains.NiceVibrations;
using PaperPlaneTools;
using PostProcess;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class GameplayManager : MonoBehaviour
{
    /// <summary>
    /// Returns the cached object, or looks it up with FindObjectOfType when the cache is empty.
    /// Unity's overloaded null check also treats a destroyed object as null, so the lookup runs
    /// again in that case. It returns null when no GameplayManager exists in the scene.
    /// </summary>
    public static GameplayManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GameplayManager>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Set by SocialShareScreenShoot and cleared only by HideSharingWindow, so repeated taps while
    /// sharing is in progress do nothing. FinishedSharing restores time scale but leaves this flag
    /// set.
    /// </summary>
    private bool _socialSharing;

    public GameObject NormalCorners;
    public Sprite VibrationOnSprite;
    public Sprite VibrationOffSprite;
    public Image VibrationButtonImage;
    public Sprite ShowHintSprite;
    public Sprite NotShowHintSprite;
    public Image ShowHintSettingImage;

    private static GameplayManager _instance;

    [Header("Fonts")]
    public Font EnglishFont;
    public Font SimpChineseFont;
    public Font TradChineseFont;
    public Font JapaneseFont;
    public Font KoreanFont;
    public Font SpanishFont;
    public Font PortugueseFont;
    public Font GermanFont;
    public Font RussianFont;
    public Font FrenchFont;
    public Font ItalianFont;
    public Font DanishFont;
    public Font FinnishFont;
    public Font ThaiFont;
    public Font NorwegianFont;
    public Font VietnameseFont;
    public Font GreekFont;
    public Font TurkishFont;
    public Font IndonesianFont;
    public Font ArabicFont;
    public Font SwedishFont;

    /// <summary>
    /// Stored as 1 or 0 under the "CannotVibrate" key. RunApplicationStart fills it from the saved
    /// value or, on first launch, from device checks. The Vibrate methods below do not read it
    /// themselves.
    /// </summary>
    public bool CannotVibrate;

    /// <summary>
    /// When true, dialogue, title and menu buttons are hidden (in Start and by ToogleTrailerMode),
    /// and RunApplicationStart does not force portrait orientation.
    /// </summary>
    public bool TrailerMode;

    /// <summary>
    /// Built in Start and indexed by the current language in ShowHintText, PromptSharingWindow and
    /// StartLevel. A lookup throws before Start has run, or for a language with no entry.
    /// ChineseTrad and ChineseTw share one font.
    /// </summary>
    public Dictionary<AvailableLanguage, Font> LanguageFontMap;

    /// <summary>
    /// Empty until the first StartLevel call, which is why most methods null-check it. StartLevel
    /// destroys the previous instance before spawning the next.
    /// </summary>
    public GameLevel CurrentGameLevel;

    public bool IsPlayTestVersion;
    public GameObject PlayTestVersionPanel;

    public bool SocialPlatformLogged;

    public ClipControl ClipControl;
    public BlinkEffect CameraBlinkEffect;
    public CameraFilterPack_Noise_TV FearTvEffect;
    public CameraFilterPack_FX_Glitch1 CameraDisgustingEffect;
    public CameraFilterPack_Drawing_Paper CameraPaperEffect;
    public CameraFilterPack_Glow_Glow CameraFilterPack_Glow_GlowEffect;
    public AudioSource DialoguAudioSource;

    public LanguagePanel LanguageSettingPanel;

    public LevelItemMenu LevelMenu;
    public Text KindLevelSkipButtonText;
    public List<GameLevel> GameLevelPrefabs;

    public GameObject VoiceoverPanel;
    /// <summary>
    /// Stored by ShowVoiceoverPanel and invoked by HideVoiceoverPanel. It is never cleared, so
    /// hiding the panel again calls the same callback again.
    /// </summary>
    private System.Action OnVoiceoverPanelOnHide;

    public VoiceOverType VoiceOver;

    [Header("Launch")]
    public GameObject LaunchPanel;
    public Image LaunchPanelImage;
    public Image LaunchPanelImage2;
    public GameObject AskBackToMenuButton;
    public GameObject BackToMenuPanel;
    public Image LevelTransitionCover;
    public List<Image> SmallerGameTitleImages;

    [Header("Panels")]
    public IAPPanel IAPPanel;
    public IAPPanel_China_Android IAPPanel_China_Android;
    public PopUpPanel PopupPanel;
    public SocialPanel SocialPanel;
    public RateGamePanel RateGamePanel;
    public CreditsPanel CreditsPanel;
    public LevelSelectionPanel LevelSelectionPanel;

    [Header("Dialogue")]
    public Text GameTitleText;
    public Text FullScreenDialogueText;
    public Text GameLevelTopDialogueText;
    public Text FullScreenDialogueTextNormal;
    public Text GameLevelTopDialogueTextNormal;
    public Text FullScreenDialogueTextNS;
    public Text GameLevelTopDialogueTextNS;

    [Header("ScreenShoot")]
    public GameObject TrailerFakeSkinGameObject;
    public GameObject ScreenshootSpritePanelGameObject;
    public SpriteRenderer ScreenshootSpriteRenderer;
    public SpriteRenderer ScreenshootSpriteRenderer2;
    public SpriteRenderer ShareButtonSpriteRenderer1;
    public SpriteRenderer ShareButtonSpriteRenderer2;

    public Button ScreenshootButton;
    public QuickTap ScreenshootQuickTap;
    public QuickTouch ScreenshootQuickTouch;
    public Image ScreenshootTitleBg;
    public Text ScreenshootTitleText;

    public AudioClip PromptScreenShootAudioClip;

    [Header("Hint")]
    public Image HintTextImage;
    public Text LevelHintText;
    public Text LevelHintTextShadow;

    /// <summary>
    /// Re-localizes a visible hint, for example after a language change, but only while level 0 is
    /// running and unfinished. The key is "tip_" plus the level id, so level 0 uses "tip_0".
    /// </summary>
    public void RefreshHintText()
    {
        if (Instance.CurrentGameLevel != null && !Instance.CurrentGameLevel.LevelFinished && Instance.CurrentGameLevel.LevelId == 0)
        {
            // An empty field means the hint is hidden (HideHintText clears it), so it is left
            // empty rather than revealed again.
            if (LevelHintText.text != string.Empty)
            {
                LevelHintText.text = LocalizationData.Entity.GetLocalizedText("tip_" + Instance.CurrentGameLevel.LevelId);
            }

            if (LevelHintTextShadow.text != string.Empty)
            {
                LevelHintTextShadow.text = LocalizationData.Entity.GetLocalizedText("tip_" + Instance.CurrentGameLevel.LevelId);
            }
        }
    }

    /// <summary>
    /// Clears both text fields at once, so the one-second fade runs on already empty text. The
    /// empty strings are also what RefreshHintText reads as "hidden".
    /// </summary>
    public void HideHintText()
    {
        if (CurrentGameLevel != null)
        {
            CurrentGameLevel.ShouldShowHint = false;
        }

        HintTextImage.DOFade(0f, 1f).SetEase(Ease.OutSine);
        LevelHintText.DOFade(0f, 1f).SetEase(Ease.OutSine);
        LevelHintText.text = string.Empty;
        LevelHintTextShadow.text = string.Empty;
    }

    /// <summary>
    /// Fonts are set first so the new string renders in the current language's font. This needs
    /// LanguageFontMap, which Start builds.
    /// </summary>
    public void ShowHintText(int levelId)
    {
        LevelHintText.font = Instance.LanguageFontMap[LocalizationData.Entity.CurrentLanguage];
        LevelHintTextShadow.font = Instance.LanguageFontMap[LocalizationData.Entity.CurrentLanguage];

        if (Instance.CurrentGameLevel != null && !Instance.CurrentGameLevel.LevelFinished)
        {
            // A hint shows when levelId matches the running level, or when it is 0 and the level
            // opts in via UseDefaultHint. For example, level 3 with UseDefaultHint true accepts
            // ShowHintText(0) and displays "tip_0".
            if (Instance.CurrentGameLevel.LevelId == levelId || (Instance.CurrentGameLevel.UseDefaultHint && levelId == 0))
            {
                // The old text fades out over 0.5 s, and the new string is assigned only in the
                // completion callback so the swap is not seen. Text and shadow then fade in to
                // full alpha and the background to 0.3 over one second.
                LevelHintText.DOFade(0f, 0.5f).SetEase(Ease.OutSine).OnComplete(() =>
                {
                    LevelHintText.text = LocalizationData.Entity.GetLocalizedText("tip_" + levelId);
                    LevelHintTextShadow.text = LocalizationData.Entity.GetLocalizedText("tip_" + levelId);

                    LevelHintText.DOFade(1f, 1f).SetEase(Ease.InSine);
                    HintTextImage.DOFade(0.3f, 1f).SetEase(Ease.InSine);
                    LevelHintTextShadow.DOFade(1f, 1f).SetEase(Ease.InSine);
                });
            }
        }
    }

    /// <summary>
    /// Displays the level's captured screenshot in a share panel. It does nothing until
    /// SharingTexture has been filled by a capture.
    /// </summary>
    public void PromptSharingWindow()
    {
        if (CurrentGameLevel != null && CurrentGameLevel.SharingTexture != null)
        {
            // The paper effect's animation is frozen while the window is open; HideSharingWindow
            // sets it back to 0.5.
            CameraPaperEffect.Speed_Animation = 0f;

            ScreenshootTitleBg.gameObject.SetActive(true);
            ScreenshootTitleText.gameObject.SetActive(true);
            ScreenshootSpritePanelGameObject.SetActive(true);

            ScreenshootTitleText.font = LanguageFontMap[LocalizationData.Entity.CurrentLanguage];
            ScreenshootTitleText.text = LocalizationData.Entity.GetLocalizedText("share_emotion");

            // Pixels per unit is screen height / orthographic size / 1.6, so a full-screen capture
            // spans 1.6 × size units, or 80% of the 2 × size visible height. For example, height
            // 1920 and size 5 give 240 px per unit, and the 1920 px image is 8 of 10 visible units
            // tall.
            ScreenshootSpriteRenderer.sprite = Sprite.Create(
                CurrentGameLevel.SharingTexture,
                new Rect(0, 0, CurrentGameLevel.SharingTexture.width, CurrentGameLevel.SharingTexture.height),
                new Vector2(0.5f, 0.5f),
                Screen.height / Camera.main.orthographicSize / 1.6f);

            ScreenshootSpriteRenderer2.sprite = ScreenshootSpriteRenderer.sprite;

            ScreenshootTitleBg.DOFade(1f, 1f).SetEase(Ease.OutCubic);
            ScreenshootTitleText.DOFade(1f, 1f).SetEase(Ease.OutCubic);
            ScreenshootSpriteRenderer.DOFade(1f, 1f).SetEase(Ease.OutCubic);
            ScreenshootSpriteRenderer2.DOFade(1f, 1f).SetEase(Ease.OutCubic);
            ShareButtonSpriteRenderer1.DOFade(1f, 1f).SetEase(Ease.OutCubic);

            // The prompt sound is delayed 0.5 s by the coroutine so it lands partway through the
            // fade-in.
            StartCoroutine(PlaySharingAudioEffect());

            // Input is enabled only when this last one-second fade completes, and the auto-hide
            // fires 4 s after that. The window is therefore up about 5 s unless it is hidden
            // earlier.
            ShareButtonSpriteRenderer2.DOFade(1f, 1f).SetEase(Ease.OutCubic).OnComplete(() =>            
            {
                ScreenshootButton.interactable = true;
                ScreenshootQuickTap.enabled = true;
                ScreenshootQuickTouch.enabled = true;

                StartCoroutine(StartHideSharingWindow());
            });
        }
    }

    IEnumerator PlaySharingAudioEffect()
    {
        yield return new WaitForSeconds(0.5f);

        AudioManager.Instance.PlaySoundEffect(PromptScreenShootAudioClip);
    }

    /// <summary>
    /// Runs unconditionally once the 4 s pass. WaitForSeconds uses scaled time, so the timer stalls
    /// while SocialShareScreenShoot holds timeScale at 0.
    /// </summary>
    IEnumerator StartHideSharingWindow()
    {
        yield return new WaitForSeconds(4f);

        HideSharingWindow();
    }

    /// <summary>
    /// Input is disabled immediately. The screenshot fades over 0.5 s and the share buttons over
    /// 0.25 s. The panel objects are deactivated and the title cleared only when the second
    /// button's fade finishes. Resetting _socialSharing allows a later share.
    /// </summary>
    public void HideSharingWindow()
    {
        _socialSharing = false;
        ScreenshootButton.interactable = false;
        ScreenshootQuickTap.enabled = false;
        ScreenshootQuickTouch.enabled = false;

        CameraPaperEffect.Speed_Animation = 0.5f;

        ScreenshootTitleBg.DOFade(0f, 0.5f).SetEase(Ease.OutCubic);
        ScreenshootTitleText.DOFade(0f, 0.5f).SetEase(Ease.OutCubic);
        ScreenshootSpriteRenderer.DOFade(0f, 0.5f).SetEase(Ease.OutCubic);
        ScreenshootSpriteRenderer2.DOFade(0f, 0.5f).SetEase(Ease.OutCubic);
        ShareButtonSpriteRenderer1.DOFade(0f, 0.25f).SetEase(Ease.OutCubic);
        ShareButtonSpriteRenderer2.DOFade(0f, 0.25f).SetEase(Ease.OutCubic).OnComplete(() =>
        {
            ScreenshootSpritePanelGameObject.SetActive(false);
            ScreenshootTitleText.text = string.Empty;
            ScreenshootTitleText.gameObject.SetActive(false);
            ScreenshootTitleBg.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Opens the native share sheet with the level screenshot. The accompanying text is
    /// "level_cover_word_&lt;levelId&gt;", then " - ", then the localized "game_full_desc".
    /// </summary>
    public void SocialShareScreenShoot()
    {
        if (!_socialSharing)
        {
            if (CurrentGameLevel != null && CurrentGameLevel.SharingTexture != null)
            {
                _socialSharing = true;

                VibrateDeviceLight();
                // Freezes scaled time, and with it WaitForSeconds coroutines and scaled tweens,
                // until FinishedSharing sets it back to 1.
                Time.timeScale = 0f;

                // Reports a custom analytics event tagged with the level id before the sheet
                // opens.
                AnalyticsEvent.Custom("SocialShare", new Dictionary<string, object>
            {
                {"levelId", CurrentGameLevel.LevelId}
            });

                ShareSheet shareSheet = new ShareSheet();                

                // An empty array excludes no share options.
                shareSheet.ExcludedShareOptions = new eShareOptions[0];

                shareSheet.AttachImage(CurrentGameLevel.SharingTexture);

                shareSheet.Text = LocalizationData.Entity.GetLocalizedText("level_cover_word_" + CurrentGameLevel.LevelId) + " - " + LocalizationData.Entity.GetLocalizedText("game_full_desc");

                // Anchors the share view's popover at the most recent touch position before
                // showing it.
                NPBinding.UI.SetPopoverPointAtLastTouchPosition();
                NPBinding.Sharing.ShowView(shareSheet, FinishedSharing);
            }
        }
    }

    /// <summary>
    /// The share result is ignored; time resumes whether the user shared, cancelled or the share
    /// failed.
    /// </summary>
    void FinishedSharing(eShareResult result)
    {
        Time.timeScale = 1f;
    }

    public IEnumerator CaptureScreenShootHelper()
    {
        // Waits for the end of the frame so ReadPixels reads a fully rendered frame rather than a
        // partly drawn one.
        yield return new WaitForEndOfFrame();

        if (CurrentGameLevel != null)
        {
            // Allocates a screen-sized RGB24 texture without mipmaps on each call. Apply uploads
            // the read pixels so the texture can be drawn as a sprite later.
            Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            texture.Apply();

            CurrentGameLevel.SharingTexture = texture;
        }
    }

    /// <summary>
    /// Captures at most once per level, since it is skipped when SharingTexture is already set. A
    /// delay of 0 asks the level to capture at once; any other value defers the request through a
    /// coroutine.
    /// </summary>
    public void CaptureSharingSreenShoot(float delay = 0f)
    {
        if (CurrentGameLevel != null && CurrentGameLevel.SharingTexture == null)
        {
            if (delay == 0f)
            {
                CurrentGameLevel.CaptureSharingSreenShoot();
            }
            else
            {
                StartCoroutine(CaptureSharingSreenShootDelay(delay));
            }
        }
    }

    IEnumerator CaptureSharingSreenShootDelay(float delay)
    {
        yield return new WaitForSeconds(delay);        

        // The level is checked again because it may have been destroyed and replaced during the
        // wait. SharingTexture is not rechecked here.
        if (CurrentGameLevel != null)
        {            
            CurrentGameLevel.CaptureSharingSreenShoot();
        }
    }

    /// <summary>
    /// Stops the current clip before swapping in the new one so two dialogue lines never overlap. A
    /// null clip leaves whatever is playing untouched.
    /// </summary>
    public void PlayDialoguAudio(AudioClip audioClip)
    {
        if (audioClip != null)
        {
            Instance.DialoguAudioSource.Stop();
            Instance.DialoguAudioSource.clip = audioClip;
            Instance.DialoguAudioSource.Play();
        }
    }

    /// <summary>
    /// Flips the setting, saves it to disk at once, and updates the button icon to match.
    /// </summary>
    public void ToogleVibrationSetting()
    {
        CannotVibrate = !CannotVibrate;
        PlayerPrefs.SetInt("CannotVibrate", CannotVibrate ? 1 : 0);
        PlayerPrefs.Save();

        VibrationButtonImage.sprite = CannotVibrate ? VibrationOffSprite : VibrationOnSprite;
    }

    public void HideReturnToMenuButtons()
    {
        AskBackToMenuButton.SetActive(false);
        BackToMenuPanel.SetActive(false);
    }

    /// <summary>
    /// Resyncs the vibration icon with the saved setting each time the buttons appear. The
    /// confirmation panel always starts closed.
    /// </summary>
    public void ShowReturnToMenuButtons()
    {
        VibrationButtonImage.sprite = CannotVibrate ? VibrationOffSprite : VibrationOnSprite;

        AskBackToMenuButton.SetActive(true);
        BackToMenuPanel.SetActive(false);
    }

    /// <summary>
    /// Toggles the confirmation panel and ignores input once the level has finished.
    /// </summary>
    public void AskBackToMenu()
    {
        if (Instance.CurrentGameLevel.LevelFinished)
        {
            return;
        }

        if (BackToMenuPanel.activeSelf)
        {
            BackToMenuPanel.SetActive(false);
        }
        else
        {
            BackToMenuPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Quits the current level and transitions from it to level 0 outside story mode, so it ends in
    /// StartLevelLevelSelection. GoToSpecificLevel skips its waits, polling and sharing prompt for
    /// a level whose QuittedFromLevel is set.
    /// </summary>
    public void BackToMenu()
    {
        if (Instance.CurrentGameLevel.LevelFinished)
        {
            return;
        }

        HideReturnToMenuButtons();
        Instance.CurrentGameLevel.QuitLevel();
        StartCoroutine(Instance.GoToSpecificLevel(CurrentGameLevel.LevelId, 0, 0f, false));
    }

    public void NoBackToMenu()
    {
        BackToMenuPanel.SetActive(false);
    }

    public void ResetFullScreenDialogue()
    {
        FullScreenDialogueText.text = string.Empty;
    }

    /// <summary>
    /// Uses the same fade-out, swap-in-callback, fade-in pattern as the hint, taking one second in
    /// total.
    /// </summary>
    public void ShowFullScreenDialogue(string dialogueText)
    {
        FullScreenDialogueText.DOFade(0f, 0.5f).SetEase(Ease.OutSine).OnComplete(() =>
        {
            FullScreenDialogueText.text = dialogueText;
            FullScreenDialogueText.DOFade(1f, 0.5f).SetEase(Ease.InSine);
        });
    }

    /// <summary>
    /// Unlike Start, turning trailer mode off reactivates every element, including the confirmation
    /// panel that other code keeps closed.
    /// </summary>
    public void ToogleTrailerMode()
    {
        TrailerMode = !TrailerMode;

        FullScreenDialogueText.gameObject.SetActive(!TrailerMode);
        GameLevelTopDialogueText.gameObject.SetActive(!TrailerMode);
        GameTitleText.gameObject.SetActive(!TrailerMode);

        AskBackToMenuButton.SetActive(!TrailerMode);
        BackToMenuPanel.SetActive(!TrailerMode);
    }

    private void Update()
    {
        // The Escape key, which is the Android back button, sends the activity to the background
        // through moveTaskToBack instead of quitting.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject javaObject = javaClass.GetStatic<AndroidJavaObject>("currentActivity");
            javaObject.Call<bool>("moveTaskToBack", true);
        }
    }

    /// <summary>
    /// Chooses the "Normal" dialogue texts as the active ones and hides the NS full-screen variant
    /// before anything else reads these fields.
    /// </summary>
    private void Start()
    {
        NormalCorners.SetActive(true);
        FullScreenDialogueTextNS.gameObject.SetActive(false);

        FullScreenDialogueText = FullScreenDialogueTextNormal;
        GameLevelTopDialogueText = GameLevelTopDialogueTextNormal;

        // Both launch images fade after a 2.5 s delay over one second. Only the second tween's
        // completion continues startup, about 3.5 s after Start.
        LaunchPanelImage2.DOFade(0f, 1f).SetEase(Ease.InSine).SetDelay(2.5f);
        LaunchPanelImage.DOFade(0f, 1f).SetEase(Ease.InSine).SetDelay(2.5f).OnComplete(() =>
        {
            CameraPaperEffect.enabled = true;
            LaunchPanel.SetActive(false);

            // The playtest panel adds 2 s before RunApplicationStart; otherwise startup continues
            // immediately.
            if (IsPlayTestVersion)
            {
                StartCoroutine(ShowPlayTestVersionPanel());
            }
            else
            {
                RunApplicationStart();
            }
        });

        // Applies the trailer layout once at launch without flipping the flag the way
        // ToogleTrailerMode does.
        if (TrailerMode)
        {
            FullScreenDialogueText.gameObject.SetActive(!TrailerMode);
            GameLevelTopDialogueText.gameObject.SetActive(!TrailerMode);
            GameTitleText.gameObject.SetActive(!TrailerMode);

            AskBackToMenuButton.SetActive(!TrailerMode);
            BackToMenuPanel.SetActive(!TrailerMode);
        }

        // Keeps the screen awake for the whole session.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Built after the fade tweens are queued. Their callbacks run seconds later, so the map
        // exists before RunApplicationStart and any hint or level code reads it.
        LanguageFontMap = new Dictionary<AvailableLanguage, Font>
        {
            { AvailableLanguage.English, EnglishFont },
            { AvailableLanguage.ChineseSimp, SimpChineseFont },
            { AvailableLanguage.ChineseTrad, TradChineseFont },
            { AvailableLanguage.German, GermanFont },
            { AvailableLanguage.French, FrenchFont },
            { AvailableLanguage.Russian, RussianFont },
            { AvailableLanguage.Japanese, JapaneseFont },
            { AvailableLanguage.Korean, KoreanFont },
            { AvailableLanguage.Spanish, SpanishFont },
            { AvailableLanguage.Portuguese, PortugueseFont },
            { AvailableLanguage.Italian, ItalianFont },
            { AvailableLanguage.ChineseTw, TradChineseFont},
            { AvailableLanguage.Danish, DanishFont},
            { AvailableLanguage.Thai, ThaiFont },
            { AvailableLanguage.Vietnamese, VietnameseFont },
            { AvailableLanguage.Finnish, FinnishFont },
            { AvailableLanguage.Norwegian, NorwegianFont },
            { AvailableLanguage.Turkish, TurkishFont },
            { AvailableLanguage.Arabic, ArabicFont },
            { AvailableLanguage.Indonesian, IndonesianFont },
            { AvailableLanguage.Swedish, SwedishFont },
            { AvailableLanguage.Greek, GreekFont },
        };

        AdjustScreen();
        MMVibrationManager.iOSInitializeHaptics();
    }

    /// <summary>
    /// On screens taller than 16:9, enlarges the orthographic size by the excess ratio so the
    /// visible width matches a 16:9 screen. For example, 1080×2340 gives 2.1667 / 1.7778 = 1.21875,
    /// turning size 5 into about 6.09. Wider screens are untouched. Each call multiplies again, and
    /// it is called once, from Start.
    /// </summary>
    private void AdjustScreen()
    {
        if ((float)Screen.height / Screen.width > 16f / 9f)
        {
            Camera.main.orthographicSize = Camera.main.orthographicSize * ((float)Screen.height / Screen.width / (16f / 9f));
        }
    }

    /// <summary>
    /// Shows the playtest panel for 2 s, then continues the normal startup.
    /// </summary>
    IEnumerator ShowPlayTestVersionPanel()
    {
        PlayTestVersionPanel.SetActive(true);

        yield return new WaitForSeconds(2f);

        PlayTestVersionPanel.SetActive(false);

        RunApplicationStart();
    }

    /// <summary>
    /// The callback may be null; HideVoiceoverPanel checks for that before calling it.
    /// </summary>
    public void ShowVoiceoverPanel(System.Action onHide)
    {
        OnVoiceoverPanelOnHide = onHide;
        VoiceoverPanel.SetActive(true);
    }

    /// <summary>
    /// Cantonese voice-over is paired with the ChineseTrad language. SetGameLanguage also hides the
    /// language panel.
    /// </summary>
    public void SelectCantoneseVoiceover()
    {
        VoiceOver = VoiceOverType.Cantonese;
        PlayerPrefs.SetInt("VoiceOver", (int)VoiceOver);
        PlayerPrefs.Save();

        Instance.SetGameLanguage((int)AvailableLanguage.ChineseTrad);

        HideVoiceoverPanel();
    }

    /// <summary>
    /// Putonghua voice-over is paired with ChineseTw.
    /// </summary>
    public void SelectPuTongHuaVoiceover()
    {
        VoiceOver = VoiceOverType.PuTongHua;
        PlayerPrefs.SetInt("VoiceOver", (int)VoiceOver);
        PlayerPrefs.Save();

        Instance.SetGameLanguage((int)AvailableLanguage.ChineseTw);

        HideVoiceoverPanel();
    }

    public void HideVoiceoverPanel()
    {
        VoiceoverPanel.SetActive(false);

        if (OnVoiceoverPanelOnHide != null)
        {
            OnVoiceoverPanelOnHide();
        }
    }

    /// <summary>
    /// True when the region code contains "cn" or "CN", or the system language is Chinese or
    /// ChineseSimplified. ChineseTraditional alone does not qualify.
    /// </summary>
    public bool IsMainLandChinaRegion()
    {
        return PreciseLocale.GetRegion().Contains("cn") ||
            PreciseLocale.GetRegion().Contains("CN") ||
            Application.systemLanguage == SystemLanguage.Chinese ||
            Application.systemLanguage == SystemLanguage.ChineseSimplified;
    }

    /// <summary>
    /// Forces portrait unless in trailer mode, sets up the rate prompt, then settles vibration,
    /// language and voice-over before starting the first level.
    /// </summary>
    private void RunApplicationStart()
    {
        if (!TrailerMode)
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }

        InitRateBox();

        // The vibration default is derived only when the key has never been written. Later
        // launches keep whatever value was saved.
        if (PlayerPrefs.GetInt("CannotVibrate", -1) == -1)
        {
            // Android devices whose reported SDK version is below 3 are set to no vibration
            // without further checks.
            if (MMVibrationManager.Android() && MMVibrationManager.AndroidSDKVersion() < 3)
            {
                CannotVibrate = true;
                PlayerPrefs.SetInt("CannotVibrate", 1);
            }
            else if (MMVibrationManager.Android())
            {
                // On other Android devices, a system haptic_feedback_enabled value of 0 also turns
                // vibration off. Any other value leaves it enabled.
                using (AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
                    AndroidJavaClass systemSettings = new AndroidJavaClass("android.provider.Settings$System");

                    if (unityActivity != null && systemSettings != null)
                    {
                        var result = systemSettings.CallStatic<int>("getInt", unityActivity.Call<AndroidJavaObject>("getContentResolver"), "haptic_feedback_enabled");

                        if (result == 0)
                        {
                            CannotVibrate = true;
                            PlayerPrefs.SetInt("CannotVibrate", 1);
                        }
                    }
                }
            }
        }

        // The first launch is detected by the missing "CurrentLanguageSetting" key.
        if (PlayerPrefs.GetInt("CurrentLanguageSetting", -1) == -1)
        {
            // Picks the language and voice-over from the system language. SetDefaultLanguage
            // writes VoiceOver after SetGameLanguage has already saved.
            SetDefaultLanguage();

            // A Hong Kong region overrides that choice with Cantonese and ChineseTrad. This
            // SetGameLanguage call saves the VoiceOver written just before it.
            if (PreciseLocale.GetRegion().Contains("hk") ||
               PreciseLocale.GetRegion().Contains("HK"))
            {
                VoiceOver = VoiceOverType.Cantonese;
                PlayerPrefs.SetInt("VoiceOver", (int)VoiceOver);

                SetGameLanguage((int)AvailableLanguage.ChineseTrad);
            }
            else
            {
                // Without the override, this Save is what persists the VoiceOver value
                // SetDefaultLanguage wrote last.
                PlayerPrefs.Save();
            }

            // Signs in to the social platform only when online and the "PlayedAchievementLevel"
            // flag is 1. Either way the game starts, directly or from the authentication callback.
            if (Application.internetReachability != NetworkReachability.NotReachable && PlayerPrefs.GetInt("PlayedAchievementLevel", 0) == 1)
            {
                Social.localUser.Authenticate(ProcessAuthentication);
            }
            else
            {
                StartGame();
            }
        }
        else
        {
            // On a returning launch, restores the saved settings and language, defaulting to
            // vibration on and English voice-over.
            CannotVibrate = PlayerPrefs.GetInt("CannotVibrate", 0) == 1;
            VoiceOver = (VoiceOverType)PlayerPrefs.GetInt("VoiceOver", (int)VoiceOverType.English);

            SetGameLanguage(PlayerPrefs.GetInt("CurrentLanguageSetting", 0));

            if (Application.internetReachability != NetworkReachability.NotReachable && PlayerPrefs.GetInt("PlayedAchievementLevel", 0) == 1)
            {
                Social.localUser.Authenticate(ProcessAuthentication);
            }
            else
            {
                StartGame();
            }
        }
    }

    /// <summary>
    /// Maps the device language to a game language. Every non-Chinese case uses English voice-over.
    /// Simplified or generic Chinese gives Putonghua with ChineseSimp, Traditional Chinese gives
    /// Putonghua with ChineseTw, and unlisted languages fall back to English. VoiceOver is written
    /// to PlayerPrefs but not saved here; the caller handles that.
    /// </summary>
    private void SetDefaultLanguage()
    {
        switch (Application.systemLanguage)
        {                
            case SystemLanguage.Arabic:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.Arabic);
                    break;
                }
            case SystemLanguage.Danish:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.Danish);
                    break;
                }
            case SystemLanguage.English:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.English);
                    break;
                }
            case SystemLanguage.Finnish:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.Finnish);
                    break;
                }
            case SystemLanguage.French:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.French);
                    break;
                }
            case SystemLanguage.German:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.German);
                    break;
                }
            case SystemLanguage.Greek:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.Greek);
                    break;
                }
            case SystemLanguage.Indonesian:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.Indonesian);
                    break;
                }
            case SystemLanguage.Italian:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.Italian);
                    break;
                }
            case SystemLanguage.Japanese:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.Japanese);
                    break;
                }
            case SystemLanguage.Korean:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.Korean);
                    break;
                }
            case SystemLanguage.Norwegian:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.Norwegian);
                    break;
                }
            case SystemLanguage.Portuguese:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.Portuguese);
                    break;
                }
            case SystemLanguage.Russian:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.Russian);
                    break;
                }
            case SystemLanguage.Spanish:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.Spanish);
                    break;
                }
            case SystemLanguage.Swedish:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.Swedish);
                    break;
                }
            case SystemLanguage.Thai:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.Thai);
                    break;
                }
            case SystemLanguage.Turkish:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.Turkish);
                    break;
                }
            case SystemLanguage.Vietnamese:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.Vietnamese);
                    break;
                }
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.Chinese:
                {
                    VoiceOver = VoiceOverType.PuTongHua;
                    SetGameLanguage((int)AvailableLanguage.ChineseSimp);
                    break;
                }
            case SystemLanguage.ChineseTraditional:
                {
                    VoiceOver = VoiceOverType.PuTongHua;
                    SetGameLanguage((int)AvailableLanguage.ChineseTw);
                    break;
                }
            default:
                {
                    VoiceOver = VoiceOverType.English;
                    SetGameLanguage((int)AvailableLanguage.English);
                    break;
                }
        }

        PlayerPrefs.SetInt("VoiceOver", (int)VoiceOver);
    }

    private void ContinueFromSocialPlatformLogin()
    {
        StartGame();
    }

    /// <summary>
    /// The game starts whether authentication succeeded or failed; only SocialPlatformLogged
    /// differs.
    /// </summary>
    void ProcessAuthentication(bool success)
    {
        if (success)
        {
            SocialPlatformLogged = true;
        }

        ContinueFromSocialPlatformLogin();
    }

    /// <summary>
    /// Re-initializes the rate prompt each time the app regains focus.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            InitRateBox();
        }
    }

    /// <summary>
    /// Re-initializes the rate prompt when the app resumes from pause.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            InitRateBox();
        }
    }

    private void InitRateBox()
    {
        string storeUrl = RateBox.GetStoreUrl("YOUR_APP_STORE_ID", "com.example.game");

        RateBox.Instance.DebugMode = false;
        // Every threshold is zero and no internet connection is required, so no session count or
        // delay holds the prompt back.
        RateBox.Instance.Init(storeUrl, new RateBoxConditions
        {
            MinSessionCount = 0,
            MinCustomEventsCount = 0,
            DelayAfterInstallInSeconds = 0,
            DelayAfterLaunchInSeconds = 0,
            PostponeCooldownInSeconds = 0,
            RequireInternetConnection = false
        });

        // With no alert adapter set, the iOS setting below decides the iPhone review flow.
        RateBox.Instance.AlertAdapter = null;

        // ios settings
        RateBox.Instance.Settings.UseIOSReview = Application.platform == RuntimePlatform.IPhonePlayer;
    }

    /// <summary>
    /// Hides the language panel, saves the raw enum value under "CurrentLanguageSetting"
    /// immediately, then switches the localization data. The int is cast unchecked, so it must be a
    /// valid AvailableLanguage value.
    /// </summary>
    public void SetGameLanguage(int language)
    {
        LanguageSettingPanel.HidePanel();

        PlayerPrefs.SetInt("CurrentLanguageSetting", language);
        PlayerPrefs.Save();

        LocalizationData.Entity.ChangeLanguage((AvailableLanguage)language);
    }

    /// <summary>
    /// Always begins at level 0 in story mode.
    /// </summary>
    public void StartGame()
    {
        StartLevel(0, true);
    }

    /// <summary>
    /// The level menu animates from fromLevel to toLevel, and the target level starts in story mode
    /// only when the menu's callback fires.
    /// </summary>
    public void StartLevelStoryMode(int fromLevel, int toLevel)
    {
        LevelMenu.ShowMenu(fromLevel, toLevel, () =>
       {
           StartLevel(toLevel, true);
       });
    }

    /// <summary>
    /// Title images and cover fade in over 1.5 s, then fade out over 1 s after a 3 s delay. The
    /// cover is therefore fully opaque from 1.5 s to 3 s, while the helper swaps the level at 2 s
    /// out of sight.
    /// </summary>
    public void StartLevelLevelSelection(int levelId)
    {
        SmallerGameTitleImages.ForEach(image =>
        {
            image.DOFade(1f, 1.5f).SetEase(Ease.InSine);
        });

        LevelTransitionCover.DOFade(1f, 1.5f).SetEase(Ease.InSine);

        SmallerGameTitleImages.ForEach(image =>
        {
            image.DOFade(0f, 1f).SetEase(Ease.OutSine).SetDelay(3f);
        });

        LevelTransitionCover.DOFade(0f, 1f).SetEase(Ease.OutSine).SetDelay(3f);

        StartCoroutine(StartLevelLevelSelectionHelper(levelId));
    }

    IEnumerator StartLevelLevelSelectionHelper(int levelId)
    {
        yield return new WaitForSeconds(2f);

        // Re-enables the clip control that GoToSpecificLevel turned off, then starts the chosen
        // level outside story mode.
        Instance.ClipControl.EnableControl = true;
        StartLevel(levelId, false);
    }

    public void StartLevel(int levelId, bool storyMode)
    {
        // Sets the dialogue font for the current language; this needs LanguageFontMap.
        FullScreenDialogueText.font = Instance.LanguageFontMap[LocalizationData.Entity.CurrentLanguage];

        if (CurrentGameLevel != null)
        {
            // Destroy takes effect at the end of the frame, so the old level still exists briefly
            // beside the new one.
            Destroy(this.CurrentGameLevel.gameObject);
        }

        Camera.main.transform.position = GameConstant.CameraOriginalPosition;

        // Reassigning the list makes the removal of IsNSVersion prefabs permanent. Later calls
        // filter an already filtered list and change nothing.
        GameLevelPrefabs = GameLevelPrefabs.Where(level => !level.IsNSVersion).ToList();

        // First throws when no remaining prefab has this id. Each level is spawned at (0, 8, 0).
        CurrentGameLevel = Instantiate(GameLevelPrefabs.First(p => p.LevelId == levelId), new Vector3(0f, 8f, 0f), Quaternion.identity);        
        CurrentGameLevel.InStoryMode = storyMode;
        ResetFullScreenDialogue();

        Instance.HideReturnToMenuButtons();
        // The return-to-menu buttons stay hidden in trailer mode and for levels 0, 1000, 105, 405,
        // 504, 502 and 106.
        if (!TrailerMode && CurrentGameLevel.LevelId != 0 && CurrentGameLevel.LevelId != 1000
                            && CurrentGameLevel.LevelId != 105 && CurrentGameLevel.LevelId != 405
                            && CurrentGameLevel.LevelId != 504 && CurrentGameLevel.LevelId != 502
                            && CurrentGameLevel.LevelId != 106)
        {
            Instance.ShowReturnToMenuButtons();
        }

        // The level is told whether this is the first level start since launch; the flag is
        // cleared right after.
        CurrentGameLevel.StartLevel(_firstTimeStartLevel);
        _firstTimeStartLevel = false;
    }

    bool _firstTimeStartLevel = true;

    /// <summary>
    /// Transition sequence: disable input, wait, let the level capture a screenshot, clear dialogue
    /// and camera effects, optionally show the sharing window, then start the next level. It reads
    /// CurrentGameLevel before any null check, so a level must be running.
    /// </summary>
    public IEnumerator GoToSpecificLevel(int fromLevel, int tolevel, float delayTime, bool storyMode = true)
    {
        ClipControl.EnableControl = false;
        // Waits delayTime + 1.5 s unless the current level is 0 or was quit; a delay of 2 gives
        // 3.5 s.
        if (Instance.CurrentGameLevel.LevelId != 0 && !CurrentGameLevel.QuittedFromLevel)
        {
            yield return new WaitForSeconds(delayTime + 1.5f);
        }        

        ClipControl.EnableControl = false;

        float timer = 0f;

        // Polls for up to about 2 s, roughly a frame per step, so the sharing window has a
        // texture. It ends early once a texture arrives, the level is quit, or the level is 0 or
        // 1000.
        while (timer < 2f &&
               CurrentGameLevel != null &&
               CurrentGameLevel.LevelId != 1000 &&
               CurrentGameLevel.LevelId != 0 &&
               CurrentGameLevel.SharingTexture == null &&
               !CurrentGameLevel.QuittedFromLevel)
        {
            yield return new WaitForSeconds(Time.deltaTime);
            timer += Time.deltaTime;
        }

        HideReturnToMenuButtons();

        if (CurrentGameLevel != null)
        {
            CurrentGameLevel.CleanLevelDialogueText();
        }

        // A contrast filter on the camera is disabled and removed entirely. The other effects stay
        // on the camera and are only disabled, with the blink timer reset to 0.
        if (Camera.main.gameObject.GetComponent<CameraFilterPack_Color_Contrast>() != null)
        {
            Camera.main.gameObject.GetComponent<CameraFilterPack_Color_Contrast>().enabled = false;
            Destroy(Camera.main.gameObject.GetComponent<CameraFilterPack_Color_Contrast>());
        }

        CameraFilterPack_Glow_GlowEffect.enabled = false;
        FearTvEffect.enabled = false;
        CameraDisgustingEffect.enabled = false;
        CameraBlinkEffect.enabled = false;
        CameraBlinkEffect.time = 0f;

        // Only normally completed levels other than 0 and 1000 show the sharing window, followed
        // by 3 s for it to be seen.
        if (CurrentGameLevel.LevelId != 0 && CurrentGameLevel.LevelId != 1000 && !CurrentGameLevel.QuittedFromLevel)
        {
            this.PromptSharingWindow();
            yield return new WaitForSeconds(3f);
        }

        if (storyMode)
        {
            StartLevelStoryMode(fromLevel, tolevel);
        }
        else
        {
            StartLevelLevelSelection(tolevel);
        }
    }

    public void GoToNextLevel(int currentLevelId, float delayTime, bool storyMode = true)
    {
        // The next id wraps around the ordered list: (index + 1) % count, so the last entry leads
        // to the first. An id not in the list gives IndexOf −1, and the result is the first entry.
        var nextLevelId = GameConstant.LevelIdMap[(GameConstant.LevelIdMap.IndexOf(currentLevelId) + 1) % GameConstant.LevelIdMap.Count];

        StartCoroutine(GoToSpecificLevel(currentLevelId, nextLevelId, delayTime, storyMode));
    }

    public void VibrateSuper()
    {
        // Uses the platform's default vibration rather than a typed haptic.
        Handheld.Vibrate();
    }

    public void VibrateBreakHairRoot()
    {
        // Plays the library's warning haptic pattern.
        MMVibrationManager.Haptic(HapticTypes.Warning);
    }

    public void VibrateNSLeftJoyconLight()
    {
    }

    public void VibrateNSRightJoyconLight()
    {
    }

    public void VibrateDeviceLight()
    {
        // Light haptic impact; it is also called when a share starts.
        MMVibrationManager.Haptic(HapticTypes.LightImpact);
    }

    public void VibrateDeviceMedium()
    {
        MMVibrationManager.Haptic(HapticTypes.MediumImpact);
    }

    public void VibrateDeviceHeavy()
    {
        MMVibrationManager.Haptic(HapticTypes.HeavyImpact);
    }

    /// <summary>
    /// Saved as an int under "VoiceOver", so reordering these values would change the meaning of
    /// stored settings.
    /// </summary>
    public enum VoiceOverType
    {
        English = 0,
        PuTongHua,
        Cantonese
    }
}
