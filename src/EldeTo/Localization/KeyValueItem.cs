// One entry of a language file: a key, its translated text and an optional translated object (written from its callers).
using System;

namespace EldeTo.Localization
{
    [Serializable]
    public class KeyValueItem
    {
        public string Key;
        public string Value;
        public UnityEngine.Object Object;
    }
}
