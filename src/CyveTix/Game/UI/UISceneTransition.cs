// The scene switch of the shell: keeps UIManager's scene history and loads the scene under a fade to a colour and back (written from its callers).
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

namespace CyveTix.Game.UI
{
    public class UISceneTransition : MonoBehaviour
    {
        /// <summary>
        /// One switch at a time: a request made while a switch runs is dropped.
        /// </summary>
        private static UISceneTransition current = null;

        /// <summary>
        /// Scenes loaded on top of another one; going back from one unloads it.
        /// </summary>
        private static List<string> additiveScenes = new List<string>();

        private string scene;
        private bool additive;
        private bool unload;
        private float time;
        private float elapsed;
        private bool switched;
        private Image cover;

        public static void SwitchScene(string scene, Color color, float time)
        {
            Begin(scene, color, time, false);
        }

        public static void SwitchSceneAdditive(string scene, Color color, float time)
        {
            Begin(scene, color, time, true);
        }

        /// <summary>
        /// A null scene goes back: the current scene leaves the history and the one below it is loaded again.
        /// </summary>
        private static void Begin(string scene, Color color, float time, bool additive)
        {
            if (current != null)
            {
                return;
            }

            bool unload = false;
            if (scene == null)
            {
                string top = UIManager.Instance.CurrentScene;
                UIManager.Instance.DelScene();
                unload = additiveScenes.Remove(top);
                scene = unload ? top : UIManager.Instance.CurrentScene;
                if (string.IsNullOrEmpty(scene))
                {
                    return;
                }
            }
            else
            {
                UIManager.Instance.AddScene(scene);
                if (additive)
                {
                    additiveScenes.Add(scene);
                }
            }

            var go = new GameObject("UISceneTransition", typeof(RectTransform), typeof(Canvas), typeof(Image));
            DontDestroyOnLoad(go);
            go.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            go.GetComponent<Canvas>().sortingOrder = short.MaxValue;
            current = go.AddComponent<UISceneTransition>();
            current.scene = scene;
            current.additive = additive;
            current.unload = unload;
            current.time = time;
            current.cover = go.GetComponent<Image>();
            current.cover.color = new Color(color.r, color.g, color.b, 0f);
        }

        /// <summary>
        /// The cover fades in over the first half of the time, the scene changes, and it fades out over the second half.
        /// </summary>
        private void Update()
        {
            elapsed += Time.unscaledDeltaTime;
            float half = time * 0.5f;
            if (!switched && elapsed >= half)
            {
                switched = true;
                if (unload)
                {
                    SceneManager.UnloadSceneAsync(scene);
                }
                else
                {
                    SceneManager.LoadScene(scene, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
                }
            }

            var color = cover.color;
            color.a = half > 0f ? Mathf.Clamp01(switched ? (time - elapsed) / half : elapsed / half) : 0f;
            cover.color = color;
            if (elapsed >= time)
            {
                current = null;
                Destroy(gameObject);
            }
        }
    }
}
