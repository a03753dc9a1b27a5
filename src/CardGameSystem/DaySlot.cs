/*
 * One cell of a month calendar. SetState picks a sprite, label visibility and clickability for the
 * day's state, and Selected passes the stored day to the MonthPanel instance. The images array is
 * indexed 0 to 2, so it needs at least three sprites.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CardGameSystem
{
    public class DaySlot : MonoBehaviour
    {
        public Sprite[] images;
        public Image slotImage;
        public TextMeshProUGUI slotText;
        public Button slotButton;
        public DaySlotState State { get; private set; }
        private int Day;

        private void Awake()
        {
            // Until a caller sets a state, the cell starts as day 1 in the Solved look.
            SetState(1, DaySlotState.Solved);
        }

        public void SetState(int day, DaySlotState state)
        {
            Day = day;
            State = state;

            // Days not in the active month and future days share sprite 0. The label is hidden for
            // days outside the active month and shown for future days, and neither can be clicked.
            switch (state)
            {
                case DaySlotState.NotActiveMonth:
                    slotImage.sprite = images[0];
                    slotText.text = day.ToString();
                    slotText.enabled = false;
                    slotButton.enabled = false;
                    break;
                case DaySlotState.ActiveMonth:
                    slotImage.sprite = images[1];
                    slotText.text = day.ToString();
                    slotText.enabled = true;
                    slotButton.enabled = true;
                    break;
                case DaySlotState.Future:
                    slotImage.sprite = images[0];
                    slotText.text = day.ToString();
                    slotText.enabled = true;
                    slotButton.enabled = false;
                    break;
                // Solved cells keep their previous text but hide it, showing only sprite 2, and
                // stay clickable.
                case DaySlotState.Solved:
                    slotImage.sprite = images[2];
                    slotText.enabled = false;
                    slotButton.enabled = true;
                    break;
            }
        }

        public void Selected()
        {
            // The click is dropped when no MonthPanel instance exists.
            if (MonthPanel.Instance != null)
            {
                MonthPanel.Instance.SelectDay(Day);
            }
        }

    }

}
