/*
 * Captures images from the main camera: the S key saves PNG screenshots at each configured
 * resolution, and a single persistent instance builds a half-screen thumbnail sprite that can
 * later be written to a numbered save slot. TakeThumbnail must finish, one end of frame later,
 * before SaveThumbnail has bytes to write; until then nothing or the previous thumbnail is saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    [System.Serializable]
    public class Resolution
    {
        public int Width = 640;
        public int Height = 480;
    }

    /// <summary>
    /// Each entry produces one screenshot file per S key press.
    /// </summary>
    public List<Resolution> resolutions = new List<Resolution>();
    public int resolutionX = 640;
    public int resolutionY = 480;

    public Sprite ThumbnailSprite;

    /// <summary>
    /// PNG bytes of the latest thumbnail, shared between CreateThumbnailSprite and SaveShot.
    /// </summary>
    byte[] bytes;

    /// <summary>
    /// 单例模式
    /// </summary>
    public static GameCamera Instance { get; private set; }

    void Awake()
    {
        // The first instance survives scene loads; any later copy destroys itself so only one
        // keeps handling thumbnails and the S key.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public static void TakeThumbnail()
    {
        if (Instance != null)
        {
            // A 1920x1080 screen yields a 960x540 thumbnail.
            Instance.TakeShot(Screen.width / 2, Screen.height / 2);
        }
    }

    public static void SaveThumbnail(int slot)
    {
        if (Instance != null)
        {
            Instance.SaveShot(slot);
        }
    }

    void TakeShot(int resX, int resY)
    {
        StartCoroutine(CreateThumbnailSprite(resX,resY));
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            StartCoroutine(SaveScreenshot());
        }
    }

    public static string ScreenShotName(int width, int height)
    {
        // The timestamp has one-second resolution, so two shots of the same size within one second
        // share a name and the later overwrites the earlier.
        return string.Format("{0}/screenshots/screen_{1}x{2}_{3}.png",
                             Application.dataPath,
                             width, height,
                             System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
    }

    public static string SnapShotName(int slot)
    {
        // Each slot maps to one file, so saving again to a slot replaces it.
        return Application.persistentDataPath + "/snapshot_" + slot + ".png";
    }

    public void SaveShot(int slot)
    {
        if (bytes != null && bytes.Length > 0)
        {
            System.IO.File.WriteAllBytes(SnapShotName(slot), bytes);
        }
    }

    /// <summary>
    /// Renders the main camera into a temporary render texture of the requested size and copies it
    /// into a new texture the caller owns and must destroy.
    /// </summary>
    public Texture2D TakeScreenshot(int w, int h)
    {
        RenderTexture rt = new RenderTexture(w, h, 24);
        Texture2D screenShot = new Texture2D(w, h, TextureFormat.RGB24, false);

        Camera camera = Camera.main;
        camera.targetTexture = rt;
        camera.Render();
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0, 0, camera.targetTexture.width, camera.targetTexture.height), 0, 0);
        screenShot.Apply();

        // The camera target and active render texture are reset so the camera draws to the screen
        // again.
        RenderTexture.active = null;
        camera.targetTexture = null;
        Destroy(rt);

        return screenShot;
    }

    IEnumerator SaveScreenshot()
    {
        Debug.Log("Screenshot");

        // Waiting for the end of frame lets the current frame finish rendering before capturing.
        yield return new WaitForEndOfFrame();

        for (int i = 0; i < resolutions.Count; i++)
        {
            Texture2D screenShot = TakeScreenshot(resolutions[i].Width, resolutions[i].Height);

            if (screenShot != null)
            {
                byte[] bytes = screenShot.EncodeToPNG();
                System.IO.File.WriteAllBytes(ScreenShotName(resolutions[i].Width, resolutions[i].Height), bytes);
                // Each texture is freed after encoding since only the file is kept.
                DestroyObject(screenShot);
            }
        }
    }

    /// <summary>
    /// Repeats the render-to-texture capture, keeps the PNG bytes for SaveShot and wraps the
    /// texture in a sprite.
    /// </summary>
    IEnumerator CreateThumbnailSprite(int resX, int resY)
    {
        yield return new WaitForEndOfFrame();
 
        RenderTexture renderTex = new RenderTexture(resX, resY, 24);
        Texture2D texture = new Texture2D(resX, resY, TextureFormat.RGB24, false);

        Camera camera = Camera.main;
        camera.targetTexture = renderTex;
        camera.Render();
        RenderTexture.active = renderTex;
        texture.ReadPixels(new Rect(0, 0, camera.targetTexture.width, camera.targetTexture.height), 0, 0);
        texture.Apply();

        RenderTexture.active = null;
        camera.targetTexture = null;
        Destroy(renderTex);

        bytes = texture.EncodeToPNG();

        // Pivot is the centre and one pixel is one unit; the texture stays alive because the
        // sprite uses it.
        ThumbnailSprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f);
	}
}
