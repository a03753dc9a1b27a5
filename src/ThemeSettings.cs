/*
 * Holds the theme counts ThemeManager clamps its settings against. It loads lazily from a
 * Resources asset named ThemeSettings and is cached after that.
 */
using UnityEngine;

[CreateAssetMenu]
public class ThemeSettings : ScriptableObject
{
    static ThemeSettings settings = null;
    public static ThemeSettings Settings
    {
        get
        {
            if (settings == null)
            {
                // Resources.Load returns null when no such asset exists; the field then stays null
                // and the load is retried on the next access.
                settings = Resources.Load<ThemeSettings>("ThemeSettings");
            }
            return settings;
        }
    }

    /// <summary>
    /// Each count sets an upper bound of count minus 1 on its setting index.
    /// </summary>
    public int FrontThemeCount = 1;
    public int BackThemeCount = 1;
    public int GameThemeCount = 1;
    public int MarkThemeCount = 1;
}
