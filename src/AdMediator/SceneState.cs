// The ads that one scene shows: its banners stay visible there and its full-screen ads are tried on entry (written from its callers).
using System;

namespace AdMediator
{
    [Serializable]
    public class SceneState
    {
        public string SceneName = string.Empty;
        public string[] Contents = new string[0];

        public bool HasContent(string adId)
        {
            return Array.IndexOf(Contents, adId) >= 0;
        }
    }
}
