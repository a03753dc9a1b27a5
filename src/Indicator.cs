/*
 * Animates a spinning progress indicator through the State cycle Hidden, GoVisible, Visible,
 * GoHidden and back to Hidden. Show and Hide only change the state and the starting values, and
 * Update does all the scaling, rotation and alpha changes. The object is activated by Show and
 * deactivated once hiding finishes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Indicator component of progress panel
/// </summary>
public class Indicator : MonoBehaviour {
    public float RotateSpeed;

    State state;

    float move;

    float hideSpeed;
    float indicatorSize;

    float timer;
    Vector3 scale;
    RectTransform rt;
    CanvasRenderer canvasRenderer;
    Color cr;

    private void Awake() {
        scale = Vector3.zero;
        rt = GetComponent<RectTransform>();
        rt.localScale = scale;
        canvasRenderer = GetComponent<CanvasRenderer>();
        cr = canvasRenderer.GetColor();
    }

    /// <summary>
    /// Displays indicator in given size
    /// </summary>
    /// <param name="size"></param>
    public void Show(float size) {
        // Show is ignored while the indicator is appearing or visible. Calling it during GoHidden
        // restarts the grow-in from zero scale.
        if (state == State.Hidden || state == State.GoHidden) {
            state = State.GoVisible;
            indicatorSize = size;
            gameObject.SetActive(true);
            move = 1f;
            scale = Vector3.zero;
            rt.localScale = scale;
            cr = canvasRenderer.GetColor();
        }
    }

    /// <summary>
    /// Hides indicator
    /// </summary>
    /// <param name="speed"></param>
    public void Hide(float speed) {
        // Hide starts a 0.45 timer that hideSpeed drains per second. A speed of 1 finishes in 0.45
        // s, and a speed of zero or less never finishes.
        if (state == State.GoVisible || state == State.Visible) {
            hideSpeed = speed;
            timer = 0.45f;
            state = State.GoHidden;
        }
    }

    private void Update() {
        switch (state) {
            case State.GoVisible:
                // Scale and alpha both follow 1 − move with move shrinking by 0.75 each frame, so
                // move drops below 0.001 after 25 frames and the scale then snaps to exactly
                // indicatorSize.
                move *= 0.75f;
                scale.x = scale.y = 1f - move;
                rt.localScale = scale * indicatorSize;
                rt.Rotate(0f, 0f, RotateSpeed * Time.deltaTime);
                cr.a = 1f - move;
                canvasRenderer.SetColor(cr);
                if (move < 0.001f) {
                    state = State.Visible;
                    move = 0f;
                    scale.x = scale.y = 1f;
                    rt.localScale = scale * indicatorSize;
                }
                break;
            case State.Visible:
                rt.Rotate(0f, 0f, RotateSpeed * Time.deltaTime);
                timer -= Time.deltaTime;
                break;
            case State.GoHidden:
                // While hiding, the scale grows by about 3× its own size per second and the spin
                // speeds up with it. Alpha follows the timer, so it jumps to at most 0.45 at once
                // and fades to zero.
                timer -= Time.deltaTime * hideSpeed;
                scale.x += Time.deltaTime * scale.x * 3f;
                scale.y = scale.x;
                rt.localScale = scale * indicatorSize;
                rt.Rotate(0f, 0f, RotateSpeed * Time.deltaTime * scale.x);
                if (timer < 0) {
                    state = State.Hidden;
                    cr.a = 0f;
                    canvasRenderer.SetColor(cr);
                    gameObject.SetActive(false);
                }
                else {
                    if (timer < 1f) {
                        cr.a = timer;
                        canvasRenderer.SetColor(cr);
                    }
                }
                break;
        }
    }
    public enum State {
        Hidden,
        GoVisible,
        Visible,
        GoHidden,
    }
}
