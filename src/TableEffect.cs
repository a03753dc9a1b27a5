/*
 * Removes its own game object when a four-second countdown, started in Start, runs out.
 */
using UnityEngine;

public class TableEffect : MonoBehaviour
{    
    float timer;

    void Start()
    {
        timer = 4;
    }

    void Update()
    {
        timer -= Time.deltaTime;
        if (timer < 0)
            Destroy (gameObject);
    }
}
