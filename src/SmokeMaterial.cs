/*
 * Feeds a smoke shader on the sprite's material. Awake must assign the renderer before any
 * property is used. It then builds a grayscale Perlin noise texture, passes it and the sprite's UV
 * bounds to the material, and randomizes the spin rate and plasma speed. Update rotates the object
 * and raises alpha by speed per second, clamped to 1, writing it to _plasmaAlpha.
 */
using UnityEngine;

public class SmokeMaterial : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;

    public Texture2D smokeTexture
    {
        get => spriteRenderer.material.GetTexture("_SmokeTex") as Texture2D;
        set => spriteRenderer.material.SetTexture("_SmokeTex", value);
    }

    public float alpha;
    public int width = 256;
    public int height = 256;
    public float scale = 1;
    public float angle = 45;
    public float speed = 0.05f;

    public float PlasmaSpeed
    {
        get => spriteRenderer.material.GetFloat("_plasmaSpeed");
        set => spriteRenderer.material.SetFloat("_plasmaSpeed", value);
    }

    public float PlasmaAlpha
    {
        get => spriteRenderer.material.GetFloat("_plasmaAlpha");
        set => spriteRenderer.material.SetFloat("_plasmaAlpha", value);
    }

    public Vector4 SpriteUVs { set { spriteRenderer.material.SetVector("_texRect", value); } }

    /// <summary>
    /// Passes the sprite's UV bounding box as (minX, minY, maxX, maxY), so the shader can work
    /// within the sprite's own region of its texture.
    /// </summary>
    public void SetSpriteUVs()
    {
        Sprite sprite = spriteRenderer.sprite;
        Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 max = new Vector2(float.MinValue, float.MinValue);
        for (int i = 0; i < sprite.uv.Length; i++)
        {
            min = Vector2.Min(min, sprite.uv[i]);
            max = Vector2.Max(max, sprite.uv[i]);
        }

        SpriteUVs = new Vector4(min.x, min.y, max.x, max.y);
    }

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        PlasmaSpeed = 0.1f;
        smokeTexture = GenerateTexture();
        SetSpriteUVs();
        // Random.Range with int arguments excludes the maximum, so the spin rate is between -120
        // and 119 degrees per second.
        angle = Random.Range(-120, 120);
        PlasmaAlpha = alpha;
        PlasmaSpeed = Random.Range(0.2f, 0.6f);
    }

    public Texture2D GenerateTexture()
    {
        Texture2D texture = new Texture2D(width, height);
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                Color color = CalculateColor(x, y);
                texture.SetPixel(x, y, color);
            }
        }

        texture.Apply();

        return texture;
    }

    public Color CalculateColor(float x, float y)
    {
        // Both coordinates are divided by width. With width 256 and scale 1, pixel (128, 64)
        // samples noise at (0.5, 0.25).
        var fx = x / (float)width * scale;
        var fy = y / (float)width * scale;
        float value = Mathf.PerlinNoise(fx, fy);

        return new Color(value, value, value);
    }

    void Update()
    {
        transform.Rotate(0, 0, angle * Time.deltaTime);
        // At the default speed of 0.05, fading from 0 to fully opaque takes 20 seconds.
        alpha = Mathf.Clamp01(alpha + Time.deltaTime * speed);
        PlasmaAlpha = alpha;
    }
}
