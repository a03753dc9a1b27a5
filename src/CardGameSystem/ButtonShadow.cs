using UnityEngine;

namespace CardGameSystem
{
    /// <summary>
    /// 影の生成はBaseUIのShadowで
    /// </summary>
    public class ButtonShadow : MonoBehaviour
    {
        RectTransform rt;

        Vector3 localScale;

        public RectTransform parent;
        public float moveY;

        // Awake is called when the script instance is being loaded.
        void Awake()
        {
            rt = GetComponent<RectTransform>();
            // The starting scale is kept so the shadow scales as a multiple of it rather than
            // compounding each frame.
            localScale = rt.localScale;
        }

        // Update is called once per frame
        void Update()
        {
            rt.localScale = new Vector3(localScale.x * parent.localScale.x, localScale.y * parent.localScale.y, 1);

            //moveYがマイナスならシャドウを下に下げる
            if (moveY < 0)
            {
                // Only a negative moveY moves the shadow; zero or positive leaves its position
                // alone.
                rt.position = parent.transform.position + new Vector3(0, moveY, 0);
            }
        }
    }
}
