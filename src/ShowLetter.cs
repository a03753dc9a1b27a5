/*
 * Destroys its game object once timeLength has counted down below zero.
 */
using UnityEngine;

public class ShowLetter : MonoBehaviour
{
    public float timeLength;

    void Update()
    {
        timeLength -= Time.deltaTime;
        if(timeLength < 0)
        {
            Destroy(gameObject);
        }
    }
}
