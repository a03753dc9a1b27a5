/*
 * Pulses the news button while news existed at Awake and hides its image otherwise. A click plays
 * a sound and opens the news scene.
 */
using UnityEngine;
using EldeTo.News;
using CyveTix.Game.UI;

public class NewsButton : MonoBehaviour
{
    public UnityEngine.UI.Image image;

    bool hasNews;
    float time;
    int current = 0;

    /// <summary>
    /// Holds the pulse strength for each of seven cycles. The two zeros give a rest before the
    /// pattern repeats.
    /// </summary>
    float[] floatList = { 0.1f, 0.2f, 0.25f, 0.2f, 0.1f, 0, 0 };

    void Awake()
    {
        if (GameNews.Instance != null)
            hasNews = GameNews.Instance.HasNews;
    }

    public void Show()
    {
        SoundPlayer.PlaySound(SfxID.BUTTON_CLICK);
        UIScene.LoadScene("NewsScene");
    }

    void Update()
    {
        if (hasNews)
        {
            float value;

            // Time advances 1.5 per second, so each cycle lasts about 0.67 seconds. PingPong rises
            // from 0 to 0.5 and back within a cycle. At the 0.25 entry the peak scale is 1 + 0.5 ×
            // 0.25 = 1.125.
            time += Time.deltaTime * 1.5f;
            if (time > 1.0f)
            {
                time -= 1.0f;
                current++;
                current %= 7;
            }
            value = Mathf.PingPong(time, 0.5f) * floatList[current];
            transform.localScale = new Vector3(1.0f + value, 1.0f + value, 1.0f);
            image.enabled = true;
        }
        else
        {
            transform.localScale = Vector3.one;
            image.enabled = false;
        }
    }
}
