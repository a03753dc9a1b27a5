/*
 * Shrinks the object's x and y scale by speed per second from its initial size and destroys it
 * once below 0.05.
 */
using UnityEngine;

public class MarbleHide : MonoBehaviour
{

    public float speed;
    Vector3 scale;
    void Awake()
    {
        scale = transform.localScale;


    }

    // Update is called once per frame
    void Update()
    {
        scale.x -= Time.deltaTime * speed;
        scale.y = scale.x;
        if (scale.x < 0.05f)
        {
            Destroy(gameObject);
            return;
        }
        transform.localScale = scale;
    }
}
