/*
 * Keeps this RectTransform at the origin's world position plus a fixed offset, setting it in Awake
 * and again every frame.
 */
using UnityEngine;

public class UiShadowMove : MonoBehaviour
{
    public RectTransform origin;
    public Vector3 move;

    RectTransform rt;

    void Awake()
    {
        rt = GetComponent<RectTransform>();
        rt.position = origin.position + move;
    }

    void Update()
    {
        rt.position = origin.position + move;
    }
}
