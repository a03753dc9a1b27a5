/*
 * Modal dialog presenting two choices side by side, each with a title, a description and a button
 * label, plus a middle text. Show packs the seven strings into a dictionary under short keys,
 * passes it to the instance through Setup along with the callback, and then shows it. Initialize
 * copies each entry into its Text field.
 */
using System.Collections.Generic;
using CyveTix.Game.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace ZalveTia
{
    public class QuestionBox : UIModalDialog
    {
        public Text title1;
        public Text description1;
        public Text button1;
        public Text title2;
        public Text description2;
        public Text button2;
        public Text middle;
        Dictionary<string, string> data = new Dictionary<string, string>();
        //--[ Static Function ]--------
        public static void Show(string title1, string description1, string button1, string title2, string description2, string button2, string middle, UnityAction<int> callback)
        {
            var instance = UIElementList.CreateElement<QuestionBox>();
            if (instance!=null)
            {
                // The keys here must match the ones Initialize reads, because a missing key there
                // throws KeyNotFoundException. Each of the seven keys is distinct, so Add does not
                // throw on duplicates.
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("t1", title1);
                data.Add("d1", description1);
                data.Add("t2", title2);
                data.Add("d2", description2);
                data.Add("b1", button1);
                data.Add("b2", button2);
                data.Add("m", middle);
                instance.Setup(data);
                instance.callbackResponse = callback;
                instance.Show();
            }
        }

        private void Setup(Dictionary<string, string> data)
        {
            this.data = data;
        }

        protected override void Initialize()
        {
            title1.text       = data["t1"];
            description1.text = data["d1"];
            button1.text      = data["b1"];
            title2.text       = data["t2"];
            description2.text = data["d2"];
            button2.text      = data["b2"];
            middle.text       = data["m"];
        }

        protected override void HideDialog()
        {
            // Hiding only clears the animator's Visible flag. Without an animator, nothing happens
            // here.
            if (animator!=null)
            {
                animator.SetBool("Visible", false);
            }
        }
    }
}
