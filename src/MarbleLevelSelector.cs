/*
 * Level picker dialog for peg solitaire. Show or ShowWin opens it on a level, NextLevel and
 * PrevLevel step through MarbleTable's levels, and LevelSelected passes the chosen level to the
 * stored callback and starts hiding. Solved levels are stored as bits of one PlayerPrefs integer
 * under "PegSolitaire". Update blends the background from startColor to endColor over half a
 * second while open and back while hiding.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using I2.Loc;
using CyveTix.Game;
using CyveTix.Game.Data;

using CardGameSystem;
public class MarbleLevelSelector : MonoBehaviour {
	
	public MarbleLevelViewer Viewer;

	private MarbleLevel current;

	private Action<MarbleLevel> Callback;

	public GameObject completeImage;

	[Header("Layers")]
	public GameObject
		ballLayer;

	public Image backImage;
	public Color startColor;
	public Color endColor;

	
	public Animator hideAnimation;
	bool isHiding;
	float timer;
	void Awake()
    {
		isHiding = false;
		timer = 0.0f;

    }
    /// <summary>
    /// Each level is one bit; index 3 tests bit value 8. C# masks int shift counts to five bits, so
    /// only indices 0 to 31 are distinct.
    /// </summary>
    public static bool IsSolved(int index)
    {

        int result = PlayerPrefs.GetInt("PegSolitaire", 0);

        return (result & (1 << index)) == (1 << index);
    }

    /// <summary>
    /// OR-ing in the bit means marking a level twice has no further effect.
    /// </summary>
    public static void SetSolved(int index)
    { 
        int result = PlayerPrefs.GetInt("PegSolitaire", 0);

        result = (result | (1 << index));

        PlayerPrefs.SetInt("PegSolitaire", result);
    }

	// Update is called once per frame
	void Update () {
		// While hiding, the timer falls from at most 1 at one per second, and the dialog
		// deactivates once it drops below zero.
		if (isHiding){
			timer -= Time.deltaTime;
			if(timer<0.0f){
				gameObject.SetActive(false);
			}
		}else{
			timer += Time.deltaTime*2.0f;
			if(timer>1f){
				timer = 1;
				}
		}
		
		Color c = Color.Lerp(startColor, endColor, timer);
		backImage.color = c;
	}

	/// <summary>
	/// The level is recorded as solved before completeImage is set, so the solved mark shows at
	/// once. The ball layer stays hidden while the dialog is open.
	/// </summary>
	public void ShowWin(MarbleLevel level, Action<MarbleLevel> callback)
    {

		ballLayer.SetActive(false);
        
        SetSolved(MarbleTable.Instance.indexOf(level));

        SoundPlayer.PlaySound("menu", 1);

		SoundPlayer.PlaySound(3, 1);
		
		isHiding = false;
		timer = 0.0f;

		Callback = callback;
		current = level;
		gameObject.SetActive(true);

		completeImage.SetActive(IsSolved(MarbleTable.Instance.indexOf(level)));

		Viewer.ShowLevel(level);

    }

    public void Show(MarbleLevel level, Action<MarbleLevel> callback)
    {

		ballLayer.SetActive(false);
        SoundPlayer.PlaySound("menu", 1);
		isHiding = false;
		timer = 0.0f;
		
		Callback = callback;
		current = level;
		gameObject.SetActive(true);

		completeImage.SetActive(IsSolved(MarbleTable.Instance.indexOf(level)));

		Viewer.ShowLevel(level);

    }

	public void NextLevel()
    {
        SoundPlayer.PlaySound("accept", 1);
		current = MarbleTable.Instance.GetNextLevel(current);

		completeImage.SetActive(IsSolved(MarbleTable.Instance.indexOf(current)));

		Viewer.ShowLevel(current);
    }

	public void PrevLevel()
    {
        SoundPlayer.PlaySound("accept", 1);
		current = MarbleTable.Instance.GetPrevLevel(current);

		completeImage.SetActive(IsSolved(MarbleTable.Instance.indexOf(current)));

		Viewer.ShowLevel(current);
    }

	/// <summary>
	/// The callback runs before the ball layer is re-enabled and the hide animation starts.
	/// </summary>
	public void LevelSelected()
    {
		
		if (Callback != null)
        {
			Callback(current);

		}
        SoundPlayer.PlaySound("menu", 1);
		ballLayer.SetActive(true);
		isHiding = true;
		hideAnimation.Play("HideDialog");
		

	}
	public void LevelEnd()
    {
		SoundPlayer.PlaySound("menu", 1);
		ballLayer.SetActive(true);
		isHiding = true;
		hideAnimation.Play("HideDialog");

	}
	

}
