using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The story menu shown between two levels: one item per level, unlocked up to the level just
/// finished, and the next one unlocking with its fade. It also saves the player's progress.
/// </summary>
public class LevelItemMenu : MonoBehaviour
{
    public GameObject Panel;
    public List<LevelMenuItem> Items;
    public AudioClip TransitionEffect;

    public void ShowMenu(int fromLevel, int toLevel, Action onShown)
    {
        if (toLevel > PlayerPrefs.GetInt("NewestLevelPlayed", 0))
        {
            PlayerPrefs.SetInt("NewestLevelPlayed", toLevel);
        }

        if (fromLevel > PlayerPrefs.GetInt("LevelBeated", 0))
        {
            PlayerPrefs.SetInt("LevelBeated", fromLevel);
        }

        PlayerPrefs.Save();

        Panel.SetActive(true);

        var newestLevelPlayed = PlayerPrefs.GetInt("NewestLevelPlayed", 0);
        LevelMenuItem toItem = null;
        foreach (var item in Items)
        {
            item.Init(newestLevelPlayed);

            if (GameConstant.LevelIdMap.IndexOf(item.LevelId) <= GameConstant.LevelIdMap.IndexOf(fromLevel))
            {
                item.UnlockItemInstant();
            }
            else
            {
                item.LockItemInstant();
            }

            if (item.LevelId == toLevel)
            {
                toItem = item;
            }
        }

        StartCoroutine(UnlockAndHide(toItem, onShown));
    }

    IEnumerator UnlockAndHide(LevelMenuItem toItem, Action onShown)
    {
        if (toItem != null)
        {
            toItem.UnlockItem();
        }

        // The length of the item's unlock fade.
        yield return new WaitForSeconds(2f);

        Panel.SetActive(false);
        onShown();
    }
}
