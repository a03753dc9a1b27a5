/*
 * Pops a square in and out. While isActive it is opaque white and its x/y scale grows by 8 per
 * second up to 1, reaching full size in 0.125 s. When cleared it shrinks at the same rate and
 * turns transparent only once the scale reaches 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmallColorBox : MonoBehaviour
{
    public bool isActive;

    private Image img;
    private Vector3 scale;

    private Color activeColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    private Color inActiveColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

    void Awake()
    {
        img = GetComponent<Image>();
        // Scale starts at zero, so the first activation grows the square from nothing.
        scale = Vector3.zero;
    }

    void Update()
    {
        if (isActive)
        {
            img.color = activeColor;

            scale.x += Time.deltaTime * 8.0f;
            if(scale.x > 1.0f)
            {
                scale.x = 1.0f;
            }
            scale.y = scale.x;
            transform.localScale = scale;
        }
        else
        {
            scale.x -= Time.deltaTime * 8.0f;
            if(scale.x < 0.0f)
            {
                scale.x = 0.0f;
                img.color = inActiveColor;
            }
            scale.y = scale.x;
            transform.localScale = scale;
        }
    }
}
