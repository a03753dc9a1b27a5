// Which ads each scene shows (the MediatorViewSettings asset under Resources); applied when a scene becomes active (written from its callers).
using UnityEngine;

namespace AdMediator
{
    public class MediatorViewSettings : ScriptableObject
    {
        private static MediatorViewSettings settings;

        public SceneState[] Scenes = new SceneState[0];

        public static MediatorViewSettings Settings
        {
            get
            {
                if (settings == null)
                {
                    settings = Resources.Load<MediatorViewSettings>("MediatorViewSettings");
                }
                return settings;
            }
        }

        public SceneState FindScene(string sceneName)
        {
            for (int i = 0; i < Scenes.Length; i++)
            {
                if (Scenes[i].SceneName == sceneName)
                {
                    return Scenes[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Without view settings nothing changes; a scene that is not listed hides the banners.
        /// </summary>
        public static void ActivateScene(string sceneName)
        {
            if (Settings != null && Mediator.Instance != null)
            {
                Mediator.Instance.ActivateBySceneState(Settings.FindScene(sceneName));
            }
        }
    }
}
