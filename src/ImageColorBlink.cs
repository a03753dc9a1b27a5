/*
 * Flashes an image between two colors for BlinkTime seconds after Play, fires the given callback
 * once TimeNextGame seconds in, and hides itself when done.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageColorBlink : MonoBehaviour
{
    public Color sourceColor;
    public Color targetColor;
    public AnimationCurve BlinkCurve;
    public float BlinkTime = 2.0f;
    public float TimeNextGame = 1.0f;

    System.Action Callback;
    
    float time;
    bool reported;

    Image image;

    //---------------------------------------------------------
    //---------------------------------------------------------
    void Awake()
    {
        image = GetComponent<Image>();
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

        // The callback fires once per Play; with the defaults it runs at 1 s while the blink
        // continues until 2 s.
        if(reported == false && time >= TimeNextGame)
        {
            reported = true;

            // Notify, that next game can be dealt
            Callback?.Invoke();
        }

        if (time <= BlinkTime)
        {
            // The curve is sampled at elapsed seconds, not at a 0..1 fraction of BlinkTime; once
            // BlinkTime passes, deactivation stops Update.
            float t = time / 1.0f;
            image.color = Color.Lerp(sourceColor, targetColor, BlinkCurve.Evaluate(t));
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
