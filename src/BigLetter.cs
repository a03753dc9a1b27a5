/*
 * A UI letter that the player selects by bringing a touch within radius of its position. Selecting
 * it plays a sound, adds its position to the TouchLine and its text to the WordWriter, and grows
 * it along scaleCurve. Releasing clears the line and the word, shrinks the letter along downCurve
 * and starts a fading rotation wobble. The static fingerId lets a single finger drive the
 * selection across every BigLetter: the first letter touched claims that finger, the other letters
 * then accept only it, and lifting it frees the claim. Update handles touch input each frame, then
 * applies the scale and the rotation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class BigLetter : MonoBehaviour
{
    /// <summary>
    /// Shared by all BigLetter instances and read by TouchLine. -1 means no finger is drawing a
    /// word; otherwise it holds the fingerId of the touch that started the current selection.
    /// </summary>
    public static int fingerId = -1;

    public TMP_Text word;

    public float size;

    public float radius;

    /// <summary>
    /// Animation progress that Update keeps in the range 0 to 1 and feeds to scaleCurve or
    /// downCurve.
    /// </summary>
    public float angle;

    public float upSpeed;

    public float downSpeed;

    public bool isInside;

    public AnimationCurve scaleCurve;

    public AnimationCurve downCurve;

    /// <summary>
    /// Base scale captured in Awake; Update adds the curve output to it on every axis.
    /// </summary>
    Vector3 scale;

    RectTransform rectTransform;

    CanvasGroup canvasGroup;

    public string Character
    {
        get
        {
            return word.text;
        }
        set
        {
            word.text = value;
        }
    }

    public Vector2 Position
    {
        get
        {
            return rectTransform.localPosition;
        }
        set
        {
            rectTransform.localPosition = value;
        }
    }

    /// <summary>
    /// Resting rotation. The wobble offset is added to a copy each frame, so the letter returns to
    /// this angle once the wobble ends.
    /// </summary>
    Vector3 localAngle;

    public float Alpha
    {
        get
        {
            return canvasGroup.alpha;
        }
        set
        {
            canvasGroup.alpha = value;
        }
    }

    public int Value
    {
        get;
        set;
    }

    public Vector2 Direction
    {
        get;
        set;
    }

    public float Rotation
    {
        get
        {
            return localAngle.z;
        }
        set
        {
            localAngle = new Vector3(0f, 0f, value);
        }
    }

    public bool shake;

    float shakeTimer;

    float maxShaker;

    float shakeSize;

    bool isShaking;

    /// <summary>
    /// t is both the countdown start and the divisor that fades the amplitude. Update subtracts 720
    /// per second, so t = 720 gives a one-second wobble of sin(timer in degrees) * s * timer/t.
    /// That is two full swings shrinking to zero. It only moves while isShaking is still set from
    /// the letter's selection.
    /// </summary>
    public void ShakeIt(float t, float s)
    {
        maxShaker = t;
        shakeTimer = t;
        shakeSize = s;
        shake = true;
    }

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();
        scale = transform.localScale;
    }

    /// <summary>
    /// Touches over other UI elements are skipped, so only touches on empty screen areas reach the
    /// letter.
    /// </summary>
    void MultiTouchControl()
    {
        foreach (Touch touch in Input.touches)
        {
            if (!EventSystem.current.IsPointerOverGameObject(touch.fingerId))
            {
                MultiTouchHandle(touch);
            }
        }
    }

    void MultiTouchHandle(Touch touch)
    {
        // Began or Moved with no claimed finger lets this touch claim the selection. Moved from
        // the claiming finger adds more letters as it slides over them. The isInside check keeps
        // any letter from being added twice in one selection.
        switch (touch.phase)
        {
            case TouchPhase.Began:
                if(fingerId == -1)
                {
                    if (TouchInside(touch) && !isInside)
                    {
                        SoundPlayer.PlaySound("letter", 0.8f);
                        isInside = true;
                        fingerId = touch.fingerId;
                        isShaking = true;
                        TouchLine.Instance.AddPoint(transform.position);
                        WordWriter.Instance.Add(Character);
                    }
                }
                break;
            case TouchPhase.Moved:
                if (fingerId == -1)
                {

                    if (TouchInside(touch) && !isInside)
                    {
                        SoundPlayer.PlaySound("letter", 0.8f);
                        isInside = true;
                        fingerId = touch.fingerId;
                        isShaking = true;
                        TouchLine.Instance.AddPoint(transform.position);
                        WordWriter.Instance.Add(Character);
                    }
                }
                else if(fingerId == touch.fingerId)
                {
                    if (TouchInside(touch) && !isInside)
                    {
                        SoundPlayer.PlaySound("letter", 0.8f);
                        isInside = true;
                        isShaking = true;
                        TouchLine.Instance.AddPoint(transform.position);
                        WordWriter.Instance.Add(Character);
                    }
                }
                break;
            case TouchPhase.Ended:
                // Only the claiming finger's Ended frees the claim; a Canceled touch leaves
                // fingerId unchanged.
                if(fingerId == touch.fingerId)
                {
                    fingerId = -1;
                    TouchLine.Instance.ClearPoints();
                }
                    break;
            case TouchPhase.Canceled:
                break;
        }

        // Runs after every handled touch. Once the claim is freed, each letter still marked as
        // selected resets itself, wobbles and clears the WordWriter, so Clear is called once per
        // selected letter.
        if(isInside && fingerId == -1)
        {
            ShakeIt(720, 20);
            WordWriter.Instance.Clear();
            isInside = false;
        }
    }

    /// <summary>
    /// Compares the letter's world position with the touch position, which is in screen pixels. The
    /// radius is therefore a pixel distance, and the test matches only when the letter's world
    /// position is also in pixels.
    /// </summary>
    public bool TouchInside(Touch touch)
    {
        float dist = Vector2.Distance(transform.position, touch.position);
        return dist < radius;
    }

    /// <summary>
    /// Mouse version of the selection. It selects while the left button is held over the letter and
    /// resets on button release, without using fingerId.
    /// </summary>
    void MouseTouchControl()
    {
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            if (Input.GetMouseButton(0) && !isInside)
            {
                Vector2 mp = Input.mousePosition;
                Vector2 cp = transform.position;
                float dist = Vector2.Distance(mp, cp);
                if (dist < radius)
                {
                    SoundPlayer.PlaySound("letter", 0.8f);
                    isInside = true;
                    isShaking = true;
                    TouchLine.Instance.AddPoint(cp);
                    WordWriter.Instance.Add(Character);
                }
            }
        }

        if(Input.GetMouseButtonUp(0) && isInside)
        {
            TouchLine.Instance.ClearPoints();
            ShakeIt(720, 20);
            WordWriter.Instance.Clear();
            isInside = false;
        }
    }

    void Update()
    {
        MultiTouchControl();

        float s = 0f;
        // Example: with upSpeed 4, angle rises from 0 to 1 in 0.25 s and then stays clamped there.
        // Releasing runs it back down at downSpeed.
        if(isInside)
        {
            angle += Time.deltaTime*upSpeed;
            if(angle > 1f)
            {
                angle = 1f;
            }
            s = scaleCurve.Evaluate(angle)*size;
        }
        else
        {
            angle -= Time.deltaTime * downSpeed;
            if (angle < 0f)
            {
                angle = 0f;
            }
            s = downCurve.Evaluate(angle) * size;
        }

        // Example: base scale (1,1,1), size 0.3 and a curve value of 1 give (1.3,1.3,1.3).
        Vector3 sc = scale + Vector3.one*s; 
        transform.localScale = sc;

        if(shake)
        {
            if(isShaking)
            {
                // The rate of 720 per second matches the degree value passed to Mathf.Sin below.
                shakeTimer -= Time.deltaTime * 720;
                if (shakeTimer < 0)
                {
                    shake = false;
                    isShaking = false;
                }
                Vector3 ea = localAngle;
                ea.z += Mathf.Sin(shakeTimer * Mathf.Deg2Rad) * shakeSize * (shakeTimer / maxShaker);
                transform.localEulerAngles = ea;
            }
            else
            {
                transform.localEulerAngles = localAngle;
            }
        }
        else
        {
            transform.localEulerAngles = localAngle;
        }
    }
}
