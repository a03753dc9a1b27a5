/*
 * Each frame, copies parentButton's local scale and local rotation onto this object so it mirrors
 * them; it does nothing while parentButton is unset.
 */
using UnityEngine;

public class NumberButtonShadows : MonoBehaviour
{
    public GameObject parentButton;

    void Update()
    {
        if(parentButton != null)
        {
            Vector3 scale = parentButton.transform.localScale;
            transform.localScale = scale;

            Vector3 angle = parentButton.transform.localEulerAngles;
            transform.localEulerAngles = angle;
        }
    }
}
