/*
 * Checks the game's panels (credits, pop-ups, level menu items and in-app purchases) through
 * calls, clicks and waits. Opened links, sounds and store requests are checked in the printed
 * output that Said collects, and preferences through PlayerPrefs. Purchase tests run a frame first
 * wherever the store needs to be initialized.
 */
using AutoLocalization;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PanelTests : GameTest
{
    [Fact]
    public void CreditsFadeInWithInstagramAndCloseOnlyWhenAllowed()
    {
        // ShowPanel false opens credits that the close button cannot shut; after ShowPanel true
        // they close within 2.1 seconds.
        Do("call CreditsPanel ShowPanel false");
        var credits = Game.CreditsPanel;
        Assert.True(credits.Panel.activeSelf);
        Assert.Equal("Fluffy Clips", credits.GameTitleText.text);
        Wait(2.1);
        Assert.Equal(1f, credits.Texts[0].color.a);

        // The Instagram app link is opened first, then the web page.
        Do("click SocialMediaButton");
        Assert.Contains("open URL: instagram://user?username=examplestudio\nopen URL: https://www.instagram.com/examplestudio/", Said.Replace("\r", ""));

        Do("call CreditsPanel ButtonHidePanel");
        Wait(2.1);
        Assert.True(credits.Panel.activeSelf);

        Do("call CreditsPanel ShowPanel true");
        Do("call CreditsPanel ButtonHidePanel");
        Wait(2.1);
        Assert.False(credits.Panel.activeSelf);

        Do("call CreditsPanel OpenDiscord");
        Assert.Contains("open URL: https://discord.gg/EXAMPLE", Said);
    }

    [Fact]
    public void CreditsPickWeiboForAChineseLanguageOrDevice()
    {
        // A Chinese game language, or an English one on a Chinese system, switches the social
        // button to Weibo.
        LocalizationData.Entity.ChangeLanguage(AvailableLanguage.ChineseSimp);
        Do("call CreditsPanel ShowPanel true");
        Assert.Same(Game.CreditsPanel.WeiboSprite, Game.CreditsPanel.SocialMediaImage.sprite);
        Assert.Equal("毛毛夹子", Game.CreditsPanel.GameTitleText.text);

        LocalizationData.Entity.ChangeLanguage(AvailableLanguage.English);
        Application.systemLanguage = SystemLanguage.ChineseTraditional;
        Do("call CreditsPanel ShowPanel true");
        Do("click SocialMediaButton");
        Assert.Contains("open URL: https://www.weibo.com/", Said);
        Assert.DoesNotContain("instagram", Said);
    }

    [Fact]
    public void PopUpFadesOutThenCallsOnHideThenCloses()
    {
        var popUp = Game.PopupPanel;
        bool? openAtHide = null;
        // The message is fully visible at 0.6 seconds, the panel still open at 2.9 and closed by
        // 3.1, and onHide runs while it is still open.
        popUp.ShowPanel("Hi", () => openAtHide = popUp.Panel.activeSelf);
        Wait(0.6);
        Assert.Equal(1f, popUp.MessageText.color.a);
        Wait(2.3);
        Assert.True(popUp.Panel.activeSelf);
        Wait(0.2);
        Assert.False(popUp.Panel.activeSelf);
        Assert.True(openAtHide);
    }

    [Fact]
    public void MenuItemsShowTheirWordsAndUnlock()
    {
        Game.LevelMenu.Panel.SetActive(true);
        var item = Named("LevelMenuItem202").GetComponent<LevelMenuItem>();
        // Item 202 given level 0 shows its word at size 50 with alpha 0 before unlocking.
        item.Init(0);
        Assert.Equal("Goodbye", item.LevelTitle.text);
        Assert.Equal(50, item.LevelTitle.fontSize);
        Assert.Equal(0f, item.LevelTitle.color.a);

        item.UnlockItem();
        Wait(1);
        // Unlocking again mid-fade still ends fully visible 2.1 seconds after the first call.
        item.UnlockItem();
        Wait(1.1);
        Assert.Equal(1f, item.LevelTitle.color.a);
        item.LockItemInstant();
        Assert.False(item.Unlocked);
        item.UnlockItemInstant();
        Assert.Equal(1f, item.LevelTitle.color.a);

        item.ChangeItem(405);
        Assert.Equal("Storm", item.LevelTitle.text);
        // Level 405 tints the item's sprite red, as 305 does below.
        Assert.Equal(new Color(0.9f, 0.25f, 0.2f), item.SpriteImageColorAssigner.SpriteRenderer.color);
        item.SpecialChangeItem("Calm", null, Color.white);
        // SpecialChangeItem shows its new text within 0.6 seconds.
        Wait(0.6);
        Assert.Equal("Calm", item.LevelTitle.text);

        // Triggering item 405 plays a light haptic, then the transition sound.
        Do("trigger 405");
        Assert.Contains("haptic: LightImpact\nsound: TransitionEffect at 1", Said.Replace("\r", ""));
    }

    [Fact]
    public void MenuItemSpecialCasesAndFontSizes()
    {
        var mystery = Named("LevelMenuItem102").GetComponent<LevelMenuItem>();
        // Item 102 shows question marks until level 102 is reached; Refresh rereads
        // NewestLevelPlayed, so 400 reveals it and 0 hides it again.
        mystery.Init(101);
        Assert.Equal("?????", mystery.LevelTitle.text);
        mystery.Init(102);
        Assert.Equal("Surprise", mystery.LevelTitle.text);

        var anger = Named("LevelMenuItem305").GetComponent<LevelMenuItem>();
        // Init's argument acts as the newest level reached: 305 or more shows Rage, 304 shows
        // Mess.
        anger.Init(305);
        Assert.Equal("Rage", anger.LevelTitle.text);
        Assert.Equal(new Color(0.9f, 0.25f, 0.2f), anger.SpriteImageColorAssigner.SpriteRenderer.color);
        anger.Init(304);
        Assert.Equal("Mess", anger.LevelTitle.text);

        PlayerPrefs.SetInt("NewestLevelPlayed", 400);
        anger.Refresh();
        Assert.Equal("Rage", anger.LevelTitle.text);
        mystery.Refresh();
        Assert.Equal("Surprise", mystery.LevelTitle.text);
        PlayerPrefs.SetInt("NewestLevelPlayed", 0);
        mystery.Refresh();
        Assert.Equal("?????", mystery.LevelTitle.text);

        // One point less per character beyond 7, within 30..50; an unknown word shows its key.
        anger.ChangeItem(1000);
        anger.Refresh();
        // Level 1000's word gives 48, two under 50; the key shown for an unknown level hits the 30
        // floor, and level 106's word the 50 ceiling.
        Assert.Equal(48, anger.LevelTitle.fontSize);
        anger.LevelId = int.MinValue;
        anger.Init(0);
        Assert.Equal(30, anger.LevelTitle.fontSize);
        anger.LevelId = 106;
        anger.Refresh();
        Assert.Equal(50, anger.LevelTitle.fontSize);
        LocalizationData.Entity.ChangeLanguage(AvailableLanguage.ChineseSimp);
        mystery.Init(102);
        // Chinese text switches to the font mapped for that language.
        Assert.Equal(Game.LanguageFontMap[AvailableLanguage.ChineseSimp], mystery.LevelTitle.font);
    }

    [Fact]
    public void PurchasesAreRefusedByTheStoreAndThankedWhenProcessed()
    {
        var purchaser = Object.FindObjectOfType<Purchaser>();
        // Before the first frame the store is not initialized: no prices, and buying only prints
        // an error.
        Assert.Equal(string.Empty, purchaser.ExtremeLovePrice());
        Assert.False(purchaser.PurchasedGreatLove());
        Do("call Purchaser BuyExtremeLove");
        Assert.Contains("Not initialized", Said);

        Engine.Frame();
        Assert.True(purchaser.IsInitialized());
        Do("call Purchaser BuyGreatLove");
        // This store refuses payment, so the failure pop-up shows and nothing is saved.
        Assert.Contains("store: purchase of great_love asked; not paid", Said);
        Engine.Frame();
        Assert.Equal("The purchase did not go through.", Game.PopupPanel.MessageText.text);
        Assert.Equal(0, PlayerPrefs.GetInt("PurchasedIAP"));
        Assert.False(purchaser.PurchasedGreatLove());
        Assert.Equal(string.Empty, purchaser.GenerousLovePrice());

        Do("call Purchaser RestorePurchases");
        Assert.Contains("Not supported on this platform", Said);
        // Restore reaches the store only on iPhone.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Do("call Purchaser RestorePurchases");
        Application.platform = RuntimePlatform.LinuxPlayer;
        Assert.Contains("store: restore asked", Said);
    }

    [Fact]
    public void EachProcessedProductIsSavedAndThankedAndAnUnknownOneFails()
    {
        var purchaser = Object.FindObjectOfType<Purchaser>();
        Engine.Frame();
        foreach (var (id, thanks) in new[] { ("extreme_love", "extreme"), ("great_love", "great"), ("generous_love", "generous") })
        {
            PlayerPrefs.SetInt("PurchasedIAP", 0);
            // Each known product saves 1 under PurchasedIAP and thanks with its own word.
            purchaser.ProcessPurchase(new PurchaseEventArgs(new Product(id, ProductType.NonConsumable)));
            Assert.Equal(1, PlayerPrefs.GetInt("PurchasedIAP"));
            Assert.Equal($"Thank you for your {thanks} love!", Game.PopupPanel.MessageText.text);
        }

        PlayerPrefs.SetInt("PurchasedIAP", 0);
        var result = purchaser.ProcessPurchase(new PurchaseEventArgs(new Product("gold", ProductType.NonConsumable)));
        // An unknown product still returns Complete but saves nothing and shows the failure
        // message.
        Assert.Equal(PurchaseProcessingResult.Complete, result);
        Assert.Equal(0, PlayerPrefs.GetInt("PurchasedIAP"));
        Assert.Equal("The purchase did not go through.", Game.PopupPanel.MessageText.text);
    }
}
