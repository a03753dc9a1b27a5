/*
 * Shows a message that fades between two colors along a curve and hides it after a given number of
 * seconds.
 */
using UnityEngine;
using TMPro;

public class TextBlink : MonoBehaviour
{
    TextMeshProUGUI mText;
    public Color sourceColor;
    public Color targetColor;
    public AnimationCurve colorCurve;
    public float ShowTime = 3.0f;

    float time;

    //-----------------------------------------------------
    //-----------------------------------------------------
    public void Show(string msg, float t)
    {
        time = 0;
        ShowTime = t;
        mText.enabled = true;
        mText.color = sourceColor;
        mText.text = msg;
    }

    //-----------------------------------------------------
    //-----------------------------------------------------
    void Awake()
    {
        mText = GetComponent<TextMeshProUGUI>();
        mText.enabled = false;
    }

    void Update()
    {
        time += Time.deltaTime;
        if (time > ShowTime)
            mText.enabled = false;

        // The color keeps updating after the text hides, because Update still runs; the curve is
        // sampled at elapsed seconds.
        mText.color = Color.Lerp(sourceColor, targetColor, colorCurve.Evaluate(time));
    }
}
