/*
 * Lists the game's languages; LocalizationData parses each column header of its text table into a
 * member by name, case-sensitive, so a header naming no member makes that load throw.
 */
namespace AutoLocalization
{
    /// <summary>
    /// The game's languages. The values are saved in the preferences.
    /// </summary>
    public enum AvailableLanguage
    {
        English = 0,
        ChineseSimp = 1,
        ChineseTrad = 2,
        German = 3,
        French = 4,
        Russian = 5,
        Japanese = 6,
        Korean = 7,
        Spanish = 8,
        Portuguese = 9,
        Italian = 10,
        Danish = 11,
        ChineseTw = 12,
        Thai = 13,
        Vietnamese = 14,
        Finnish = 15,
        Norwegian = 16,
        Turkish = 17,
        Arabic = 18,
        Indonesian = 19,
        Swedish = 20,
        Greek = 21
    }
}
