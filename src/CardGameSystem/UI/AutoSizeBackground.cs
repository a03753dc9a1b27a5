/*
 * Sizes this RectTransform so a background covers the main camera's view. It resizes in Start, in
 * every Update and on each repaint, and ExecuteInEditMode makes this run in the editor too.
 */
using UnityEngine;

namespace CardGameSystem.UI
{
    /// <summary>
    /// 背景を大きくして使ってる
    /// それでも小さい
    /// それを大きくしなければならん
    /// 隠して動かすから画面サイズいっぱいを占める必要がある
    /// </summary>
    [ExecuteInEditMode]
    public class AutoSizeBackground : MonoBehaviour
    {
        void Start()
        {
            Resize();
        }

        void Resize()
        {
            if (Camera.main != null)
            {
                //カメラにふれているところを取得
                Vector3 ans = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));

                RectTransform rt = GetComponent<RectTransform>();
                if (rt != null)
                {
                    // ans is the screen's top-right corner in world space. Doubling it gives the
                    // full width and height when the view is centred on the world origin.
                    rt.sizeDelta = new Vector2(ans.x, ans.y)*2;
                }
            }
        }
        void Update()
        {
            Resize();
        }
        void OnGUI()
        {
            if (Event.current != null && Event.current.type == EventType.Repaint)
            {
                Resize();
            }
        }
    }
}
