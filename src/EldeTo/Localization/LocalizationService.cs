// The localization front: static calls over the selected ILocalizationService, like the other BaseService fronts (written from its callers).
namespace EldeTo.Localization
{
    public class LocalizationService : BaseService<ILocalizationService>
    {
        /// <summary>
        /// Without a selected service the text comes back as it is.
        /// </summary>
        public static string Translate(string text)
        {
            return (Current != null) ? Current.Translate(text) : text;
        }
    }
}
