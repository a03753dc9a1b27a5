using UnityEngine;

public class MarbleEffect : MonoBehaviour
{

    public float timer;

    // Update is called once per frame
    void Update()
    {
        timer -= Time.deltaTime;
        if (timer < 0)
        {
            // Removes itself after timer seconds.
            Destroy(gameObject);
        }
    }
}
