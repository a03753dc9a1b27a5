/*
 * Attaches no behaviour: its Start and Update methods are both empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CardGameSystem {
    public class ThemeBackItemPanel : MonoBehaviour {
        void Start() {

        }

        void Update() {

        }
    }
}
