/*
 * A popup panel run by a state machine in Update. Show sets the text, activates the panel and
 * scales it in vertically along the animate curve. It then holds for waitTime seconds, shrinks
 * back linearly and deactivates itself. Only the y scale changes; x and z stay at 1.
 */
using UnityEngine;
using TMPro;

public class WordInfoPanel : MonoBehaviour
{
    public enum State
    {
        None,
        Show,
        Wait,
        Hide
    }

    public TextMeshProUGUI textInfo;

    public string Text
    {
        get
        {
            return textInfo.text;
        }
        set
        {
            textInfo.text = value;
        }
    }

    public float Scale
    {
        get
        {
            return transform.localScale.y;
        }
        set
        {
            transform.localScale = new Vector3(1f, value, 1f);
        }
    }

    State state;

    float progress;

    float wait;

    public float speed = 1f;

    public float waitTime = 2f;

    public AnimationCurve animate;

    private void Start()
    {
        Scale = 0f;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Show does not reset progress. A call made during Hide grows the panel again from the current
    /// progress, though Scale reads 0 for that one frame.
    /// </summary>
    public void Show(string text)
    {
        Text = text;
        gameObject.SetActive(true);
        state = State.Show;
        Scale = 0f;
    }

    void Update()
    {
        switch (state)
        {
            case State.Show:

                // At speed 1 the grow and shrink phases each take one second.
                progress = Mathf.Clamp01(progress + Time.deltaTime * speed);
                Scale = animate.Evaluate(progress);
                if(progress >= 1f)
                {
                    state = State.Wait;
                    wait = waitTime;
                }
                break;
            case State.Wait:
                wait -= Time.deltaTime;
                if (wait <= 0)
                {
                    wait = 0;
                    state = State.Hide;
                }
                break;
            case State.Hide:
                progress = Mathf.Clamp01(progress - Time.deltaTime * speed);
                // Hiding uses progress directly, so the shrink is linear rather than following the
                // animate curve.
                Scale = progress;

                if (progress <= 0f)
                {
                    state = State.None;
                    gameObject.SetActive(false);
                }
                break;
        }
    }
}
