/*
 * Shows a credits panel whose listed images and texts fade in over two seconds with DOTween, and
 * fades them out again on hide. ShowPanel also chooses the social-media button's icon and link by
 * language, and sets the localized title and its font. The _canClose and _panelClosed flags gate
 * the player's close button, and the image fades deactivate the panel when they finish.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CreditsPanel : MonoBehaviour
{
    public Text GameTitleText;
    public GameObject Panel;

    public List<Image> Images;
    public List<Text> Texts;

    public Text SpecialThanksText;

    public Button SocialMediaButton;
    public Image SocialMediaImage;
    public Sprite InstagramSprite;
    public Sprite WeiboSprite;

    private string _originalSpecialThanksText;

    private void Awake()
    {
        // Cached so that every ShowPanel call restores the text as it was at startup.
        _originalSpecialThanksText = SpecialThanksText.text;
    }

    public void OpenDiscord()
    {
        GameplayManager.Instance.VibrateDeviceMedium();
        Application.OpenURL("https://discord.gg/EXAMPLE");
    }

    private bool _canClose;
    private bool _panelClosed;
    /// <summary>
    /// canClose gates only ButtonHidePanel; HidePanel can still be called directly.
    /// </summary>
    public void ShowPanel(bool canClose)
    {
        // Chinese counts when either the game's language setting or the system language says so.
        if (AutoLocalization.LocalizationData.Entity.CurrentLanguage == AutoLocalization.AvailableLanguage.ChineseSimp || Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            SocialMediaImage.sprite = WeiboSprite;
            // Clearing the listeners first keeps repeated ShowPanel calls from stacking click
            // handlers.
            SocialMediaButton.onClick.RemoveAllListeners();
            SocialMediaButton.onClick.AddListener(() =>
            {
                Application.OpenURL("https://www.weibo.com/0000000000");
                GameplayManager.Instance.VibrateDeviceMedium();
            });
        }
        else
        {
            SocialMediaImage.sprite = InstagramSprite;
            SocialMediaButton.onClick.RemoveAllListeners();
            SocialMediaButton.onClick.AddListener(() =>
            {
                GameplayManager.Instance.VibrateDeviceMedium();
                var openTime = Time.timeSinceLevelLoad;
                Application.OpenURL("instagram://user?username=examplestudio");
                if (Time.timeSinceLevelLoad - openTime <= 1f)
                {
                    Application.OpenURL("https://www.instagram.com/examplestudio/");
                }
            });
        }
        
        GameTitleText.text = AutoLocalization.LocalizationData.Entity.GetLocalizedText("game_title");
        GameTitleText.font = GameplayManager.Instance.LanguageFontMap[AutoLocalization.LocalizationData.Entity.CurrentLanguage];
        _panelClosed = false;
        _canClose = canClose;

        SpecialThanksText.text = _originalSpecialThanksText;

        // A fade-out still running would deactivate the panel shown now.
        Images.ForEach(image => image.DOKill());
        Texts.ForEach(text => text.DOKill());
        // Alpha is set to zero before the panel becomes active, so the fade-in starts from
        // invisible.
        Images.ForEach(image => image.color = new Color(image.color.r, image.color.g, image.color.b, 0f));
        Texts.ForEach(text => text.color = new Color(text.color.r, text.color.g, text.color.b, 0f));
        Panel.SetActive(true);
        Images.ForEach(image => image.DOFade(1f, 2f).SetEase(Ease.InSine));
        Texts.ForEach(text => text.DOFade(1f, 2f).SetEase(Ease.InSine));
    }

    


    public void ButtonHidePanel()
    {
        // Player closes are ignored when closing is not allowed or the panel is already closing.
        if (!_canClose || _panelClosed)
            return;
        GameplayManager.Instance.VibrateDeviceLight();
        HidePanel();
    }

    public void HidePanel()
    {
        if (_panelClosed)
            return;
        // Set before the tweens start, so a second call returns early.
        _panelClosed = true;

        // Only the image fades deactivate the panel, so an empty Images list leaves it active.
        Images.ForEach(image => image.DOFade(0f, 2f).SetEase(Ease.OutSine).OnComplete(() =>
        {
            Panel.SetActive(false);
        }));
        Texts.ForEach(text => text.DOFade(0f, 2f).SetEase(Ease.OutSine));
    }
}
