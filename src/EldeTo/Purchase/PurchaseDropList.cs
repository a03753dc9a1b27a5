// A drop menu of the store screen: shows the selected option and lets the player pick another from a choice box (written from its callers in PurchasePanel).
using System;
using UnityEngine;
using CardGameSystem;

namespace EldeTo.Purchase
{
    public class PurchaseDropList : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI Label;

        public string[] Options;
        public Action SelectionChanged;

        string selected;

        public string Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                Label.text = value;
            }
        }

        /// <summary>
        /// Position of the selected option in Options, or -1.
        /// </summary>
        public int SelectedIndex
        {
            get { return Options != null ? Array.IndexOf(Options, selected) : -1; }
        }

        /// <summary>
        /// Button handler: lists the options; a pick selects it and reports the change.
        /// </summary>
        public void Open()
        {
            if (Options != null && Options.Length > 0)
            {
                ChooseBox.Show(Options, index =>
                {
                    if (index >= 0 && index < Options.Length)
                    {
                        Selected = Options[index];

                        if (SelectionChanged != null)
                            SelectionChanged();
                    }
                });
            }
        }
    }
}
