/*
 * Asset holding only the item name that theme components look up.
 */
using UnityEngine;

namespace CardGameSystem
{
    public class ThemeAssets : ScriptableObject
    {
       public string ItemName;
    }
}
