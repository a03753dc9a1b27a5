// The ad set-up: store, view mode, AdMob application id, test devices and the ad contents by id (written from its callers).
using UnityEngine;

namespace AdMediator
{
    public class MediatorSettings : ScriptableObject
    {
        public MediatorStore Store;
        public ViewMode ViewMode;
        public string ApplicationId = string.Empty;
        public string[] TestDevices = new string[0];
        public AdContent[] Contents = new AdContent[0];

        /// <summary>
        /// The first content with the id, or null.
        /// </summary>
        public AdContent FindContentWithId(string adId)
        {
            for (int i = 0; i < Contents.Length; i++)
            {
                if (Contents[i].Id == adId)
                {
                    return Contents[i];
                }
            }
            return null;
        }

        public AdContent GetContent(string adId)
        {
            return FindContentWithId(adId);
        }
    }
}
