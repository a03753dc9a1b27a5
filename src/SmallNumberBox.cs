/*
 * Shows one pencil mark. Every frame the image is set to opaque black while isActive and to fully
 * transparent otherwise, and Awake starts it switched off.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmallNumberBox : MonoBehaviour
{
    public bool isActive;

    private Image image;

    private Color activeColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
    private Color inActiveColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);

    void Awake()
    {
        image = GetComponent<Image>();
        image.color = inActiveColor;
        isActive = false;
    }

    void Update()
    {
        if(isActive)
        {
            image.color = activeColor;
        }
        else
        {
            image.color = inActiveColor;
        }
    }
}
