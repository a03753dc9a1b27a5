/*
 * Shows the attached CanvasGroup fully for three seconds after Setup, then fades alpha by one per
 * second and deactivates the object once alpha reaches zero.
 */
using UnityEngine;

public class MarbleShield : MonoBehaviour
{
    public float showTime;
    private CanvasGroup canvasGroup;
    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }
    public void Setup()
    {
        showTime = 3f;
        if (canvasGroup != null)
            canvasGroup.alpha = 1.0f;
    }
    void Update()
    {
        showTime -= Time.deltaTime;
        if (showTime < 0f)
        {
            canvasGroup.alpha -= Time.deltaTime;
            if (canvasGroup.alpha <= 0f)
                gameObject.SetActive(false);
        }
    }
}
