/*
 * Shows a TextMeshPro label on a deck; Start applies the Mark text and a fixed font material and
 * colour, and Draw or RenderMesh hide it.
 */
using UnityEngine;

namespace CardGameSystem
{
    public class TableauDeckMark : MonoBehaviour
    {
        public Material[] fontMaterials;
        public string Mark = "A";

        private TMPro.TextMeshPro markText;
        private MeshRenderer meshRenderer;

        /// <summary>
        /// Only colors[0] is reachable from Start as written.
        /// </summary>
        Color[] colors = new Color[]
        {
        new Color(0.1f, 0.05f, 0, 0.5f),
        new Color(0.35f, 0.15f, 0, 0.8f),
        new Color(0.35f, 0.15f, 0, 0.8f),
        };

        /// <summary>
        /// Toggles the whole GameObject, whereas RenderMesh only toggles the renderer and keeps the
        /// object active.
        /// </summary>
        public bool Draw
        {
            get { return gameObject.activeSelf; }
            set { gameObject.SetActive(value); }
        }

        public bool RenderMesh
        {
            set
            {
                if (meshRenderer != null)
                {
                    meshRenderer.enabled = value;
                }
            }
        }

        private void Start()
        {
            markText = GetComponent<TMPro.TextMeshPro>();
            markText.text = Mark;
            meshRenderer = GetComponent<MeshRenderer>();

            // theme is fixed at 0, so the case 0 branch always runs: fontMaterials needs at least
            // two entries.
            int theme = 0;
            switch (theme)
            {
                case 0:
                    {
                        markText.fontMaterial = fontMaterials[1];
                        markText.color = colors[0];
                    }
                    break;

                default:
                    {
                        markText.fontMaterial = fontMaterials[0];
                        markText.color = colors[1];
                    }
                    break;
            }
        }

        public string Text
        {
            get { return markText.text; }
            // The value is also stored in Mark, so text set before Start is still applied when
            // Start runs; reading requires Start to have assigned markText.
            set { Mark = value; if (markText != null) markText.text = value; }
        }
    }
}
