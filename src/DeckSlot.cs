using UnityEngine;

public class DeckSlot : MonoBehaviour {


	public Transform Slot;

	// Use this for initialization
	void Start () {
		// Follows Slot every frame, so this object always sits at the slot's position.
		transform.position = Slot.position;
	}
	
	// Update is called once per frame
	void Update () {
		transform.position = Slot.position;
	}
}
