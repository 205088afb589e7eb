using UnityEngine;

/// <summary>
/// One level, copied from its prefab by GameplayManager.StartLevel. The level's own scripts set
/// LevelFinished and move on through GameplayManager.GoToNextLevel.
/// </summary>
public class GameLevel : MonoBehaviour
{
    public enum GameLevelType
    {
        Calm,
        Joy,
        Sadness,
        Disgust,
        Anger,
        Fear
    }

    public int LevelId;
    public bool IsNSVersion;
    public bool InStoryMode;
    public bool LevelFinished;
    public bool QuittedFromLevel;
    public bool ShouldShowHint;
    public bool UseDefaultHint;
    public Texture2D SharingTexture;

    public void StartLevel(bool firstTime)
    {
        // Input was turned off for the transition; the level turns it back on.
        GameplayManager.Instance.ClipControl.EnableControl = true;

        if (ShouldShowHint)
        {
            GameplayManager.Instance.ShowHintText(UseDefaultHint ? 0 : LevelId);
        }
    }

    public void QuitLevel()
    {
        QuittedFromLevel = true;
    }

    public void CleanLevelDialogueText()
    {
        GameplayManager.Instance.GameLevelTopDialogueText.text = string.Empty;
    }

    public void CaptureSharingSreenShoot()
    {
        StartCoroutine(GameplayManager.Instance.CaptureScreenShootHelper());
    }
}
