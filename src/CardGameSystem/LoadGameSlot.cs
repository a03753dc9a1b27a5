/*
 * Fills one slot of a saved-game list. Setup shows the game name, the file label and a snapshot
 * PNG read from persistent storage. SetupEmpty marks the slot as unused and shows a black image
 * instead. SlotIndex and IsEmpty expose the slot number and its state to callers.
 */
namespace CardGameSystem
{
    using System.IO;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class LoadGameSlot : MonoBehaviour
    {
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI fileText;
        public Image shotImage;

        public int SlotIndex { get; private set; }
        public bool IsEmpty { get; private set; }

        /// <summary>
        /// Returns null when the file doesn't exist. LoadImage replaces the 2x2 size with the
        /// decoded image's dimensions.
        /// </summary>
        public static Texture2D LoadPNG(string filePath)
        {
            Texture2D texture2D = null;
            if (File.Exists(filePath))
            {
                byte[] data = File.ReadAllBytes(filePath);
                texture2D = new Texture2D(2, 2);
                texture2D.LoadImage(data);
            }
            return texture2D;
        }

        public void Setup(string gamename, string filename, int slot)
        {
            this.SlotIndex = slot;
            this.IsEmpty = false;
            this.nameText.text = gamename;
            // For example, file "save.dat" in slot 3 shows as "save.dat (3)".
            this.fileText.text = filename + " (" + slot + ")";
            // If the snapshot is missing, LoadPNG returns null and texture.width throws, so the
            // catch blacks out the image.
            try
            {
                Texture2D texture = LoadPNG(Application.persistentDataPath + "/snapshot_" + slot + ".png");
                Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, (float) texture.width, (float) texture.height), new Vector2(0.5f, 0.5f));
                this.shotImage.sprite = sprite;
                this.shotImage.color = Color.white;
            }
            catch
            {
                // Any sprite set earlier stays assigned, but the black tint hides it.
                this.shotImage.color = Color.black;
            }
        }

        public void SetupEmpty(string gamename, string filename, int slot)
        {
            this.SlotIndex = slot;
            this.IsEmpty = true;
            this.nameText.text = gamename;
            this.fileText.text = filename + " (empty)";
            this.shotImage.color = Color.black;
        }
    }
}
