/*
 * Creates one slot object per item in a range, then fills the slots with panels in an order that
 * starts at a chosen position and spreads outward. Create must run before CreatePanels: it records
 * Began and Count, asks ThemeSelectionPanel for each slot, and gets the start position from the
 * second callback. CreatePanels builds the visiting order, sets the selection panel's Tasks
 * counter to Count, and asks the first callback for each item's panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CardGameSystem
{
    public class PanelCreatorList
    {
        /// <summary>
        /// Slot objects in relative order; slot i holds the panel for item Began + i.
        /// </summary>
        private List<GameObject> slots = new List<GameObject>();
        private List<int> indices = new List<int>();

        private System.Func<int, GameObject> mMethod;
        private System.Func<int, int, int> mAction;

        private int panel_position;

        public int Began;
        public int Count;

        public PanelCreatorList(System.Func<int, GameObject> method, System.Func<int, int, int> action)
        {
            mMethod = method;
            mAction = action;
            Count = 0;
            Began = 0;
        }

        public void CreatePanels()
        {
            Debug.Log("PanelCreatorList.CreatePanels()");

            int increaser = 0;
            bool end = false;

            // Walks outward from panel_position, adding the lower index, then the higher. For
            // panel_position 2 and Count 5 the order is 2, 1, 3, 0, 4. The loop stops only when
            // neither side adds an index.
            indices.Clear();
            while (!end)
            {
                end = true;

                int r = (panel_position - increaser);
                if (r >= 0)
                {
                    end = false;
                    indices.Add(r);
                }

                int l = (panel_position + increaser);
                if (l != r && l < Count)
                {
                    end = false;
                    indices.Add(l);
                }

                increaser++;
            }

            int current = 0;
            // Each panel decrements Tasks once its assets finish loading, so Tasks counts loads
            // still pending.
            ThemeSelectionPanel.Instance.Tasks = Count;
            while (current < Count)
            {
                int setIndex = indices[current++];
                // The callback receives the absolute item index, while the slot list uses the
                // relative one.
                GameObject panel = mMethod(Began + setIndex);
                if (panel != null)
                {
                    panel.SetActive(true);
                    panel.transform.SetParent(slots[setIndex].transform, false);
                }
            }
        }

        public void Clear()
        {
            // Resets the range so that a later Create starts from an empty slot list.
            slots.Clear();
            Count = 0;
            Began = 0;
        }

        public void Create(int began, int count)
        {
            Began = began;
            Count = count;

            for (int i = 0; i < count; ++i)
            {
                slots.Add(ThemeSelectionPanel.Instance.CreateSlot());
            }

            panel_position = mAction(Began, Count);
        }
    }
}
