using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fixed data of the game: the story order of the levels, their themes and the screen's size.
/// </summary>
public static class GameConstant
{
    /// <summary>
    /// The story order of the level ids; the hundreds give a level's theme.
    /// </summary>
    public static readonly List<int> LevelIdMap = new List<int>
    {
        0, 101, 102, 105, 106, 201, 202, 301, 305, 401, 405, 501, 502, 504, 1000
    };

    public static readonly Vector3 CameraOriginalPosition = new Vector3(0f, 0f, -10f);

    public static float CurrentScreenHeightInch
    {
        get { return Screen.height / Screen.dpi; }
    }

    public static float CurrentScreenWidthInch
    {
        get { return Screen.width / Screen.dpi; }
    }

    public static GameLevel.GameLevelType GetLevelNameById(int levelId)
    {
        switch (levelId / 100)
        {
            case 1: return GameLevel.GameLevelType.Joy;
            case 2: return GameLevel.GameLevelType.Sadness;
            case 3: return GameLevel.GameLevelType.Disgust;
            case 4: return GameLevel.GameLevelType.Anger;
            case 5: return GameLevel.GameLevelType.Fear;
            default: return GameLevel.GameLevelType.Calm;
        }
    }

    public static string GetLevelCoverWord(int levelId)
    {
        return AutoLocalization.LocalizationData.Entity.GetLocalizedText("level_cover_word_" + levelId);
    }
}
