/*
 * Slides a panel into its authored position and offers buttons that forward to the game's rating
 * and more-games actions.
 */
using UnityEngine;
using ZalveTia;

namespace ZalveTia
{
public class SidePanel : MonoBehaviour {
	Vector2 posS;
	Vector2 posE;
	float move = 3;
	public float position = 0f;
	RectTransform rt;

	// Use this for initialization
	void Awake () {
		rt = GetComponent<RectTransform>();
		posS = rt.anchoredPosition;
		posE = posS;
		posE.x += position; 
		move = 3;
	}
	
	// Update is called once per frame
	void Update () {
		// move starts at 3 and shrinks by about 4·move per second. This starts the panel at
		// 3×position from its authored spot and eases it back there.
		move -= Time.deltaTime * move * 4;
		Vector2 posC = (posE - posS) * move + posS;
		rt.anchoredPosition = posC;
	}


	public void RateGame() {
			GameSettings.RateMe();
	}

	public void MoreGames() {
			GameSettings.ShowMoreGames();
	}



}

}
