using UnityEngine;

namespace CyveTix.Game.UI
{
    public class UIMenu : MonoBehaviour
    {
			// Use this for initialization
			void Start () {
					
			}
			
			// Update is called once per frame
			void Update () {
					
			}
    }
}
