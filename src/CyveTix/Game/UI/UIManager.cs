/*
 * A lazily created singleton that survives scene loads and keeps two stacks: scene names and UI
 * event listeners. AddScene either pushes a name or, if the name is already present, cuts off
 * everything above it. DelScene pops the top name, and both methods record the old top in
 * PreviousScene. OnGUI hands each IMGUI event only to the most recently added listener, so the
 * newest dialog or scene receives keys such as Escape.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace CyveTix.Game.UI
{
	public class UIManager : MonoBehaviour
	{
        private static UIManager instance = null;

        int ActiveScene = 1;
        List<string> ActiveScenes = new List<string>();

        List<UIEventListener> eventListeners = new List<UIEventListener>();

        /// <summary>
        /// Creating the GameObject with the component runs Awake immediately. Awake claims the
        /// singleton, subscribes to scene events and marks the object DontDestroyOnLoad.
        /// </summary>
        public static UIManager Instance
        {
            get
            {
                if (instance == null)
                {
                    var manager = new GameObject("UIManager", typeof(UIManager));
                    instance = manager.GetComponent<UIManager>();
                }
                return instance;
            }
        }


		public string PreviousScene { get; private set; }
        public string CurrentScene
        {
            get
            {
                // The top of the stack is the last element, and the result is an empty string when
                // the stack is empty.
                return ActiveScenes.Count > 0 ? ActiveScenes[ActiveScenes.Count - 1] : string.Empty;
            }
        }

        /// <summary>
        /// Returns -1 both for a null or empty name and for a name that is not in the stack.
        /// </summary>
        int FindSceneIndex(string scene)
        {
            if (!string.IsNullOrEmpty(scene))
            {
                return ActiveScenes.IndexOf(scene);
            }
            return -1;
        }

        /// <summary>
        /// PreviousScene is captured before the pop, so popping an empty stack still sets it to an
        /// empty string.
        /// </summary>
        public void DelScene()
        {
			PreviousScene = CurrentScene;
            if (ActiveScenes.Count > 0)
            {
                ActiveScenes.RemoveAt(ActiveScenes.Count - 1);
            }
        }

        /// <summary>
        /// A name is never stored twice. Example: with the stack [Menu, Shop, Game],
        /// AddScene("Shop") leaves [Menu, Shop] and sets PreviousScene to "Game". Adding the
        /// current top changes nothing except PreviousScene.
        /// </summary>
        public void AddScene(string scene)
        {
			PreviousScene = CurrentScene;
            var Index = FindSceneIndex(scene);
            if (Index == -1)
            {
                ActiveScenes.Add(scene);
            }
            else
            {
                var Start = Index + 1;
                var Count = ActiveScenes.Count - Start;
                if (Count > 0)
                {
                    ActiveScenes.RemoveRange(Start, Count);
                }
            }
        }

        private void OnDestroy()
        {
            SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
            SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
            SceneManager.sceneUnloaded -= SceneManager_sceneUnloaded;
        }

        /// <summary>
        /// Only the first instance becomes the singleton, subscribes and persists. A later instance
        /// stays passive and leaves the singleton unchanged.
        /// </summary>
        private void Awake()
        {
                if (instance == null)
                {
                    instance = this;

                SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
                SceneManager.sceneLoaded += SceneManager_sceneLoaded;
                SceneManager.sceneUnloaded += SceneManager_sceneUnloaded;

                    DontDestroyOnLoad(this.gameObject);
                }
        }

        private void SceneManager_sceneUnloaded(Scene scene)
        {
            
        }

        private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
        {
            
        }

        private void SceneManager_activeSceneChanged(Scene fromScene, Scene toScene)
        {
            
        }

        /// <summary>
        /// Duplicates are ignored. Adding order matters because only the last listener receives
        /// events.
        /// </summary>
        public void AddEventListener(UIEventListener listener)
        {
            if (!eventListeners.Contains(listener))
            {
                eventListeners.Add(listener);
            }
        }

        public void RemoveEventListener(UIEventListener listener)
        {
            if (eventListeners.Contains(listener))
            {
                eventListeners.Remove(listener);
            }
        }

        /// <summary>
        /// OnGUI can run several times per frame, once per event. The top listener gets each event
        /// even if it ignores it; nothing passes down to earlier listeners.
        /// </summary>
        void OnGUI()
        {
            if (Event.current != null && eventListeners.Count > 0)
            {                
                eventListeners[eventListeners.Count - 1].OnEvent(Event.current);
            }
        }
    }
}
