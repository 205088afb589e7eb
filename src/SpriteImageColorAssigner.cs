/*
 * Gives a sprite a fixed, opaque colour for each level theme, with Calm and any other value giving
 * white. The colour only changes when AssignColor is called, and SpriteRenderer must be set by
 * then.
 */
using UnityEngine;

/// <summary>
/// Colours a sprite with the colour of a level theme.
/// </summary>
public class SpriteImageColorAssigner : MonoBehaviour
{
    public GameLevel.GameLevelType ThemeColor;
    public SpriteRenderer SpriteRenderer;

    public void AssignColor()
    {
        switch (ThemeColor)
        {
            // Three-argument colours have alpha 1, which overrides any fade already on the
            // renderer.
            case GameLevel.GameLevelType.Joy: SpriteRenderer.color = new Color(1f, 0.85f, 0.3f); break;
            case GameLevel.GameLevelType.Sadness: SpriteRenderer.color = new Color(0.35f, 0.5f, 0.9f); break;
            case GameLevel.GameLevelType.Disgust: SpriteRenderer.color = new Color(0.45f, 0.75f, 0.3f); break;
            case GameLevel.GameLevelType.Anger: SpriteRenderer.color = new Color(0.9f, 0.25f, 0.2f); break;
            case GameLevel.GameLevelType.Fear: SpriteRenderer.color = new Color(0.55f, 0.35f, 0.7f); break;
            default: SpriteRenderer.color = Color.white; break;
        }
    }
}
