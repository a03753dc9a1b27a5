/*
 * At Start, logs 0 to 4 clamped to the range 0 to 2, giving 0, 1, 2, 2, 2.
 */
using UnityEngine;

public class testScene : MonoBehaviour
{
    void Start()
    {
        for (int i = 0; i < 5; i++)
        {
            int clamped = Mathf.Clamp(i, 0, 2);
            Debug.Log("Value " + i + ": "  + clamped);
        }
    }
}
