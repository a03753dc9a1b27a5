/*
 * A game button in the statistics screen that stores a game id, shows its name, switches between
 * an active and an inactive look, and passes its id to the statistics panel when it is chosen.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace CardGameSystem
{
    public class StatisticGameButton : MonoBehaviour
    {
        public TextMeshProUGUI textName;
        public Image buttonImage;

        public Color[] colors;
        public Sprite[] sprites;

        int gameId;

        public string Text { get { return textName.text; } set { textName.text = value; } }

        public void Setup(int id, string text)
        {
            gameId = id;
            Text = text;
        }

        /// <summary>
        /// Index 0 of colors and sprites is the active look and index 1 the inactive look, so each
        /// array needs two entries.
        /// </summary>
        public void Select(bool active)
        {
            if (active)
            {
                textName.color = colors[0];
                buttonImage.sprite = sprites[0];
            }
            else
            {
                textName.color = colors[1];
                buttonImage.sprite = sprites[1];
            }
        }

        /// <summary>
        /// Reports the id stored by Setup, which is 0 if Setup was never called.
        /// </summary>
        public void Selected()
        {
            StatisticsPanel.Instance.SelectGame(gameId);
        }
    }
}
