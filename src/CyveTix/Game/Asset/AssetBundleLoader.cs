/*
 * Declares a callback that receives an asset name and a variant name.
 */
using EldeTo;
using EldeTo.Localization;
using UnityEngine;

namespace CyveTix.Game.Asset
{
    public delegate void BundleLoaded(string assetName, string variantName);
}
