/*
 * Each frame, scales this RectTransform uniformly in x and y to the referenced WordWheel's move
 * value, keeping z at 1.
 */
using UnityEngine;

public class WheelEffect : MonoBehaviour
{
    public WordWheel wheel;

    RectTransform rt;

    private void Awake()
    {
        rt = GetComponent<RectTransform>();
    }

    void Update()
    {
        if(rt != null)
        {
            rt.localScale = new Vector3(wheel.move, wheel.move, 1f);
        }
    }
}
