/*
 * Displays one save slot with its game name, a date label with the slot index, and a thumbnail
 * image. Setup fills an occupied slot and loads a thumbnail from the persistent data folder,
 * SetupEmpty marks a free slot, and SetImage swaps in a sprite supplied by the caller. SlotIndex
 * and IsEmpty are read by the dialog to decide where and how to save.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace CardGameSystem
{
    public class SaveGameSlot : MonoBehaviour
    {
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI fileText;
        public Image shotImage;
        
        public int SlotIndex { get; private set; }

        public bool IsEmpty { get; private set; }
        
        /// <summary>
        /// Returns null when the file does not exist. Otherwise the 2x2 texture is only a
        /// placeholder, because LoadImage resizes it to the dimensions of the loaded image.
        /// </summary>
        public static Texture2D LoadPNG(string filePath)
        {
            Texture2D texture2D = null;
            if(System.IO.File.Exists(filePath))
            {
                byte[] bytes = System.IO.File.ReadAllBytes(filePath);
                texture2D = new Texture2D(2, 2);
                texture2D.LoadImage(bytes);
            }      
            return texture2D;
        }

        public void Setup(string gamename, string filename, int slot)
        {
            SlotIndex = slot;
            IsEmpty = false;
            nameText.text = gamename;
            // For example, slot 3 is shown as the date text followed by " (3)".
            fileText.text = filename + " (" + slot + ")";

            try
            {
                // Reads snapshot_ followed by the slot number and .png, so each slot index has its
                // own thumbnail file.
                var tex = LoadPNG(Application.persistentDataPath + "/snapshot_" + slot + ".png");
                if (tex != null)
                {
                    // Uses the whole texture with a centred pivot.
                    var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    shotImage.sprite = sprite;
                    shotImage.color = Color.white;
                }
                else
                {
                    shotImage.sprite = null;
                    shotImage.color = Color.black;
                }
            }
            catch
            {
                // On an exception the image turns black but keeps whatever sprite it had before.
                shotImage.color = Color.black;
            }
        }
        
        public void SetupEmpty(string gamename, string filename, int slot)
        {
            SlotIndex = slot;
            IsEmpty = true;
            nameText.text = gamename;
            fileText.text = filename + " (empty)";
            shotImage.color = Color.black;
        }

        /// <summary>
        /// A null sprite is ignored and the current image stays as it is.
        /// </summary>
        public void SetImage(Sprite sprite)
        {
            if (sprite != null)
            {
                shotImage.sprite = sprite;
                shotImage.color = Color.white;
            }
        }
    }
}
