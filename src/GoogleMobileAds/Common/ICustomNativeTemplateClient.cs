using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Assets are read by name, so the keys for images and text come from GetAvailableAssetNames.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        /// <summary>
        /// Gets the template id from the respective ad network.
        /// </summary>
        /// <returns>The template identifier.</returns>
        string GetTemplateId();

        /// <summary>
        /// Gets the image byte array by key.
        /// </summary>
        /// <returns>The image byte array by key from the respective ad network.</returns>
        /// <param name="key">Asset name key.</param>
        byte[] GetImageByteArray(string key);

        /// <summary>
        /// Gets the available asset names.
        /// </summary>
        /// <returns>List of asset names.</returns>
        List<string> GetAvailableAssetNames();

        /// <summary>
        /// Gets the text corresponding to the key.
        /// </summary>
        /// <returns>The text corresponding to the key.</returns>
        /// <param name="key">Key for obtaining the corresponding text.</param>
        string GetText(string key);

        /// <summary>
        /// Perform click action on the specified asset.
        /// </summary>
        /// <param name="assetName">Asset name.</param>
        void PerformClick(string assetName);

        /// <summary>
        /// Records the impression for the template native ad.
        /// </summary>
        void RecordImpression();
    }
}
