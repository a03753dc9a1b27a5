using UnityEngine;

/// <summary>
/// Destroys its object after timer seconds, 8 by default.
/// </summary>
public class WindowParticles : MonoBehaviour
{

    public float timer = 8.0f;

    // Update is called once per frame
    void Update()
    {
        timer -= Time.deltaTime;

        if (timer < 0)
        {
            Destroy(gameObject);
        }
    }
}
