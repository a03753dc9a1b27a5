/*
 * A letter tile whose scale eases toward 1 every frame. Init sets the scale to zero and move to 1.
 * While the text is enabled, the scale is 1 - move with move decaying by 0.9 each frame. While
 * disabled, the scale equals move, which climbs at four per second up to 1.
 */
using UnityEngine;
using TMPro;

public class SnackLetter : MonoBehaviour
{
    public TMP_Text letter;

    Vector3 scale;

    float move;

    public bool Visible
    {
        get
        {
            return gameObject.activeSelf;
        }
        set
        {
            gameObject.SetActive(value);
        }
    }

    public void Init()
    {
        scale = Vector3.zero;
        transform.localScale = scale;
        move = 1f;
    }

    public bool Active
    {
        get
        {
            return letter.enabled;
        }
        set
        {
            letter.enabled = value;
        }
    }

    private void Update()
    {
        if (letter.enabled)
        {
            // The decay is per frame, not per second: after 10 frames move is about 0.35 and the
            // scale about 0.65.
            move *= 0.9f;
            scale.x = scale.y = (1 - move);
        }
        else
        {
            // Right after Init, move is already 1, so a disabled letter shows at full size at
            // once.
            move += Time.deltaTime * 4;
            if (move > 1f)
            {
                move = 1f;
            }
            scale.x = scale.y = move;
        }

        transform.localScale = scale;
    }
}
