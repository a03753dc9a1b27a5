// Picks the ad settings that this build uses (the MediatorSelector asset under Resources names them) (written from its callers).
using UnityEngine;

namespace AdMediator
{
    public class MediatorSelector : ScriptableObject
    {
        private static MediatorSelector selector;

        public MediatorSettings Settings;

        /// <summary>
        /// Loaded from Resources on first use; null when the build ships no selector.
        /// </summary>
        public static MediatorSelector Selector
        {
            get
            {
                if (selector == null)
                {
                    selector = Resources.Load<MediatorSelector>("MediatorSelector");
                }
                return selector;
            }
        }

        public MediatorStore Store
        {
            get { return Settings != null ? Settings.Store : MediatorStore.None; }
        }

        public ViewMode ViewMode
        {
            get { return Settings != null ? Settings.ViewMode : ViewMode.None; }
        }
    }
}
