// The login options panel: a title and one button for each option; the index of the chosen option goes to the
// callback (written from its callers LoginController2 and LoginController).
using UnityEngine.Events;

namespace EldeTo.Login
{
    public class PFSelectionPanel : PFMessagePanel
    {
        public static void Show(string title, string[] options, UnityAction<int> callback)
        {
            Create<PFSelectionPanel>(title, null, options, callback);
        }
    }
}
