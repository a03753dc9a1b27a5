/*
 * Bakes the scene into a static background image. Once the tableau is initialized, it renders the
 * main camera to an off-screen texture and shows the result as a sprite. It then turns off the
 * decks, objects and images that are now part of the picture. CaptureBackground first forces deck
 * drawing on and hides enabledObjects so they stay out of the capture; they are shown again
 * afterwards.
 */
using System.Collections;
using CardGameSystem;
using UnityEngine;
using UnityEngine.UI;

public class RenderTargetBack : MonoBehaviour
{
    public static RenderTargetBack Instance { get; private set; }

    public Image image;
    public Texture2D texture;
    RenderTexture renderTarget;

    public GameObject[] enabledObjects;
    public GameObject[] disableObjects;
    public Image[] disableImages; 
    //-------------------------------------------------
    //-------------------------------------------------
    void Start()
    {
        Instance = this;

        CaptureBackground();
    }

    //-------------------------------------------------
    //-------------------------------------------------
    public void CaptureBackground()
    {
        ActivateDecks();
        SetActiveState(enabledObjects, false);

        StartCoroutine(SaveScreenshot());
    }

    public Texture2D TakeScreenshot(int w, int h)
    {
        // Temporary target with a 24-bit depth buffer. It is destroyed after the pixels are
        // copied; the returned texture belongs to the caller.
        RenderTexture renderTarget = new RenderTexture(w, h, 24);
        Texture2D screenshot = new Texture2D(w, h, TextureFormat.RGB24, false);
        Camera currentCamera = Camera.main;

        currentCamera.targetTexture = renderTarget;
        currentCamera.Render();
        // ReadPixels reads from the active render texture, so it is set here and cleared
        // afterwards, along with the camera's target.
        RenderTexture.active = renderTarget;
        screenshot.ReadPixels(new Rect(0, 0, currentCamera.targetTexture.width, currentCamera.targetTexture.height), 0, 0);
        screenshot.Apply();
        RenderTexture.active = null;
        currentCamera.targetTexture = null;
        Destroy(renderTarget);

        return screenshot;
    }

    IEnumerator SaveScreenshot()
    {
        yield return new WaitUntil(() => Tableau.Initialized);
        // Waiting until the frame ends lets the scene finish drawing with decks enabled before the
        // capture.
        yield return new WaitForEndOfFrame();

        texture = TakeScreenshot(Screen.width, Screen.height);

        image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        image.enabled = true;
        SetActiveState(enabledObjects, true);
        DisableObjects();
        DisableImages();
        DisableDecks();
    }

    void ActivateDecks()
    {
        var decks = DeckManager.GetDecks();
        foreach (var deck in decks)
        {
            deck.Draw = true;
            deck.DrawMark = true;
        }
    }

    void DisableDecks()
    {
        var decks = DeckManager.GetDecks();
        foreach (var deck in decks)
        {
            deck.Draw = false;
            deck.DrawMark = false;
        }
    }

    void SetActiveState(GameObject[] objects, bool state)
    {
        foreach(var o in objects)
            o.SetActive(state);
    }

    void DisableObjects()
    {
        SetActiveState(disableObjects, false);
    }

    void DisableImages()
    {
        foreach(var i in disableImages)
            i.enabled = false;
    }
}
