/*
 * On start, fills the theme manager's three item-id arrays with numbered ids, taking each count
 * from the theme settings.
 */
using System.Collections.Generic;
using UnityEngine;
using CardGameSystem.Theme;

public class EconomySetup : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        ThemeManager.Instance.cardFThemeItemIds = SetupIds("FTheme", 1, ThemeSettings.Settings.FrontThemeCount);
		ThemeManager.Instance.cardBThemeItemIds = SetupIds("BTheme", 1, ThemeSettings.Settings.BackThemeCount);
		ThemeManager.Instance.gameThemeItemIds = SetupIds("GameTheme", 1, ThemeSettings.Settings.GameThemeCount);
    }

	/// <summary>
	/// Joins the prefix to each number from cs to ce inclusive, so "FTheme", 1, 3 gives FTheme1,
	/// FTheme2, FTheme3, and a ce below cs gives an empty array.
	/// </summary>
	private string[] SetupIds(string id, int cs, int ce)
	{
		List<string> ret = new List<string>();

		for(int i= cs; i <= ce; i++)
		{
			ret.Add(id + i);
		}

		return ret.ToArray();
	}
}
