/*
 * Toggles a selection image to show whether a bet button is selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class BetButton : MonoBehaviour
{
    public Image selectImage;

    public void SetState(bool isTrue)
    {
        selectImage.gameObject.SetActive(isTrue);
    }
}
