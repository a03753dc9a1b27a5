// Receiver of a dialog's hide animation event: removes the dialog, whose OnDestroy then answers its callback (written for the dialog prefabs).
using UnityEngine;

namespace CyveTix.Game.UI
{
    public class UIHideAnimationEvent : MonoBehaviour
    {
        private void OnHideAnimationDone()
        {
            Destroy(gameObject);
        }
    }
}
