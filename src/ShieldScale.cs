/*
 * Pulses a RectTransform's scale after SetAnimation. While the static angle counts down by 360 per
 * second, |sin(angle)| × size × a decaying amplitude is added to the start scale's x and y; after
 * that the start scale is restored. Because angle and amplitude are static, one call drives every
 * instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShieldScale : MonoBehaviour
{
	private static float angle = 0;
	private static float amplitude;
	public float size;
	public RectTransform rect;
    private Vector3 scale;

    void Start()
	{
        this.scale = this.rect.localScale;
	}

	public static void SetAnimation(float v)
	{
		angle = v * 2f;
		amplitude = 1.1f;
	}

	void Update()
	{
		if (angle > 0f)
		{
			angle -= Time.deltaTime * 360f;
			amplitude *= 0.975f;
            var s = Mathf.Abs(Mathf.Sin(angle * Mathf.Deg2Rad)) * size * amplitude;
            var v3 = this.scale;
            v3.x += s;
            v3.y += s;
            this.rect.localScale = v3;
		}
		else
		{
			this.rect.localScale = this.scale;
		}
	}
}
