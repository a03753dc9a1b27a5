/*
 * Counts timeLength down each frame and destroys its object once below zero.
 */
using UnityEngine;

public class BreakBox : MonoBehaviour
{
    public float timeLength;
    void Update()
    {
        timeLength -= Time.deltaTime;
        if (timeLength < 0)
        {
            Destroy(gameObject);
        }

    }
}
