/*
 * In challenge mode, shows a text banner that scales open vertically, holds, then shrinks and
 * deactivates; otherwise the object is destroyed at start. Update steps through the states: None
 * waits noneTime, Show grows progress along the animate curve, Wait holds for waitTime, and Hide
 * shrinks progress back to zero. Show(text) skips the initial delay.
 */
using CardGameSystem;
using TMPro;
using UnityEngine;

public class GameInfoPanel : MonoBehaviour
{
    public enum State
    {
        None,
        Show,
        Wait,
        Hide
    }

    private State state;
    public TextMeshProUGUI textInfo;
    public AnimationCurve animate;
    private float progress;
    private float wait;

    public string Text { get => textInfo.text; set { textInfo.text = value; } }
    /// <summary>
    /// Only the y axis animates; x and z are forced to 1.
    /// </summary>
    public float Scale { get => transform.localScale.y; set { transform.localScale = new Vector3(1, value, 1); } }
    public float speed = 1.0f;
    public float noneTime = 1.0f;
    public float waitTime = 2.0f;
    // Start is called before the first frame update
    void Start()
    {
        if (GameManager.IsChallengeMode)
        {
            Scale = 0;
            gameObject.SetActive(true);
            state = State.None;
            wait = noneTime;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// progress is not reset here, so the grow phase continues from the current progress, which is
    /// 0 after a completed hide.
    /// </summary>
    public void Show(string text)
    {
        Text = text;
        gameObject.SetActive(true);
        state = State.Show;
        Scale = 0;
    }

    // Update is called once per frame
    void Update()
    {
        switch (this.state)
        {
            case State.None:
                wait -= Time.deltaTime;
                if (wait <= 0)
                {
                    wait = 0;
                    this.state = State.Show;
                }
                break;
            case State.Show:
                // With speed 1, the grow phase takes one second.
                progress = Mathf.Clamp01(progress + Time.deltaTime * speed);
                Scale = animate.Evaluate(progress);
                if (this.progress >= 1)
                {
                    this.state = State.Wait;
                    this.wait = waitTime;
                }
                break;
            case State.Wait:
                wait -= Time.deltaTime;
                if (wait <= 0)
                {
                    wait = 0;
                    this.state = State.Hide;
                }
                break;
            case State.Hide:
                progress = Mathf.Clamp01(progress - Time.deltaTime * speed);
                // Hide uses progress directly rather than the curve, so the shrink is linear.
                Scale = progress;
                if (this.progress <= 0)
                {
                    // wait is 0 here, so if the panel is reactivated, None passes on the next
                    // frame and the banner shows again.
                    this.state = State.None;
                    gameObject.SetActive(false);
                }
                break;
        }
    }
}
