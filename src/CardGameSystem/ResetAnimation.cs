/*
 * Looks up the Animator on the same object whenever the object is disabled or enabled.
 */
using UnityEngine;

namespace CardGameSystem
{
    public class ResetAnimation : MonoBehaviour
    {
        private void OnDisable()
        {
            Animator a = GetComponent<Animator>();
            if(a != null)
            { }
        }

        private void OnEnable()
        {
            Animator a = GetComponent<Animator>();
            if (a != null)
            { }
        }
    }
}
