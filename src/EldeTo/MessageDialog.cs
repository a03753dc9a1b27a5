// The services' message dialog: shows the game's message box with a title, a message and its buttons (written from its callers).
using UnityEngine;
using UnityEngine.Events;

namespace EldeTo
{
    public static class MessageDialog
    {
        /// <summary>
        /// The game's box has no icon, so icon is not shown; every caller passes null.
        /// </summary>
        public static void Show(Sprite icon, string title, string message, string[] buttons, UnityAction<int> callback = null)
        {
            ZalveTia.MessageBox.Show(title, message, buttons, callback);
        }
    }
}
