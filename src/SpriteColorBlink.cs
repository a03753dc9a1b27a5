/*
 * Tints a sprite along a color curve for BlinkTime seconds after Play, calls back once when
 * NextGameTime is reached, then deactivates itself.
 */
using UnityEngine;

public class SpriteColorBlink : MonoBehaviour
{
    public Color sourceColor;
    public Color targetColor;
    public AnimationCurve BlinkCurve;
    public float BlinkTime = 2.0f;
    public float NextGameTime = 1.0f;

    bool reported;
    System.Action Callback;

    float time;

    SpriteRenderer spriteRenderer;

    //---------------------------------------------------------
    //---------------------------------------------------------
    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        
        // Starts hidden until Play activates it.
        gameObject.SetActive(false);
    }

    public void Play(System.Action callback)
    {
        reported = false;
        
        Callback = callback;
        
        time = 0.0f;
        gameObject.SetActive(true);
    }

    //---------------------------------------------------------
    //---------------------------------------------------------
    void Update()
    {
        time += Time.deltaTime;

        if (reported == false && time >= NextGameTime)
        {
            reported = true;

            // Notify, that next game can be dealt
            Callback?.Invoke();
        }

        // Past BlinkTime the object deactivates and Update stops, so the callback fires only if
        // NextGameTime comes first. The curve is read at elapsed seconds.
        if (time <= BlinkTime)
        {
            float t = time / 1.0f;
            spriteRenderer.color = Color.Lerp(sourceColor, targetColor, BlinkCurve.Evaluate(t));
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
