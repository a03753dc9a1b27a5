/*
 * Plays a decaying wobble on this object when isPlay is set from outside. Update consumes the
 * flag, plays a sound and starts a countdown that later frames spin down.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonShake : MonoBehaviour
{
    public float angle;
    public float size;
    Button button;
    public bool isPlay;
    bool isEnd;
    Vector3 localAngle;
    // Use this for initialization
    void Start()
    {
        button = GetComponent<Button>();
        localAngle = Vector3.zero;
        isEnd = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (isPlay)
        {
            isEnd = false;
            isPlay = false;
            angle = 360 * 3;
            SoundPlayer.PlaySound("unselect");
        }
        if (isEnd == false)
        {
            angle -= Time.deltaTime * 360 * 2;
            if (angle < 0)
            {
                angle = 0;
                isEnd = true;
            }
            // The sine swings with the countdown while angle/1080 fades the swing from full size
            // to zero over 1.5 seconds (1080 degrees at 720 per second).
            localAngle.z = (Mathf.Sin(angle * Mathf.Deg2Rad) * (angle / 1080)) * (size);
            transform.localEulerAngles = localAngle;
        }
    }
}
