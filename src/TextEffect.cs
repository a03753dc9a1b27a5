using UnityEngine;
using TMPro;

/// <summary>
/// A text popup that grows and fades its label each frame and destroys its own GameObject once
/// alpha falls below zero, about two-thirds of a second after Awake.
/// </summary>
public class TextEffect : MonoBehaviour
{
    public TMP_Text word;

    public Vector3 scale;

    Color color;

    public float size;

    public float alpha;

	void Awake ()
    {
        scale = transform.localScale;
        size = 1f;
        alpha = 1f;
        color = word.color;
	}
	
	// Update is called once per frame
	void Update ()
    {
        // The growth compounds: size grows by 3 * size per second, roughly e^(3t). That reaches
        // about 7.4 when alpha runs out at t ≈ 0.67 s.
        size += Time.deltaTime * size * 3;
        alpha -= Time.deltaTime * 1.5f;

        if(alpha < 0)
        {
            Destroy(gameObject);
            return;
        }

        color.a = alpha;
        word.color = color;
        transform.localScale = new Vector3(size, size, 1f);
    }
}
