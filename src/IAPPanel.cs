/*
 * Each purchase outcome has its own localization key; ShowMessage looks the text up and hands it
 * to GameplayManager's pop-up panel.
 */
using AutoLocalization;
using UnityEngine;

/// <summary>
/// Tells the player how a purchase ended, through the pop-up panel.
/// </summary>
public class IAPPanel : MonoBehaviour
{
    public void FinishPurchaseExtremeLove()
    {
        ShowMessage("iap_thanks_extreme_love");
    }

    public void FinishPurchaseGreatLove()
    {
        ShowMessage("iap_thanks_great_love");
    }

    public void FinishPurchaseGenerousLove()
    {
        ShowMessage("iap_thanks_generous_love");
    }

    public void PurchaseFailed()
    {
        ShowMessage("iap_failed");
    }

    /// <summary>
    /// A key missing from the Localization table is shown as the raw key itself.
    /// </summary>
    private void ShowMessage(string key)
    {
        GameplayManager.Instance.PopupPanel.ShowPanel(LocalizationData.Entity.GetLocalizedText(key));
    }
}
