/*
 * Previews a level on a grid in which each child Image is one cell. A cell value of 0 hides the
 * image, 1 shows a hole with a shallow shadow and 3 shows a ball with a deeper shadow. Other
 * values leave the image unchanged. The ball skin chosen with PrevBall or NextBall is kept in the
 * static selectedBall, so it is shared across viewers and applied to the preview, ballImage and
 * marbleBall.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MarbleLevelViewer : MonoBehaviour
{
	public TextMeshProUGUI textLevelName;
	public MarbleBall marbleBall;
	public Image ballImage;
	
	public Sprite hole;
	public Sprite ball;
	public Sprite[] sprites;

	static public int selectedBall = 0;

	MarbleLevel activeLevel;
	List<Image> images = new List<Image>();
	void Awake()
	{
		ball = sprites[selectedBall];
		ballImage.sprite = sprites[selectedBall]; 
		marbleBall.GetComponent<Image>().sprite = sprites[selectedBall];

		// Images are indexed in child order, which must line up with the cell indices of each
		// level.
		for (int i = 0; i < transform.childCount; i++)
		{
			images.Add(transform.GetChild(i).GetComponent<Image>());
		}
		
	}

	public void PrevBall()
	{
		SoundPlayer.PlaySound("accept", 1);
		// Stepping back from 0 wraps to the last sprite.
		selectedBall--;
		if (selectedBall < 0)
		{
			selectedBall = sprites.Length - 1;
		}
		ball = sprites[selectedBall];

		ballImage.sprite = sprites[selectedBall];

		marbleBall.GetComponent<Image>().sprite = sprites[selectedBall];
		UpdateLevel();
		
	}
	public void NextBall()
	{
		SoundPlayer.PlaySound("accept", 1);
		selectedBall++;
		// Wraps forward; with 3 sprites, stepping from 2 goes to 0.
		selectedBall %= sprites.Length;
		ball = sprites[selectedBall];

		ballImage.sprite = sprites[selectedBall];


		marbleBall.GetComponent<Image>().sprite = sprites[selectedBall];
		UpdateLevel();

	}

	/// <summary>
	/// Redraws the shown level with the new skin; nothing happens before ShowLevel has set a level.
	/// </summary>
	public void UpdateLevel()
    {
		if (activeLevel == null)
			return;



		for (int i = 0; i < activeLevel.cells.Length; i++)
		{
			switch (activeLevel.cells[i])
			{
				case 0:
					images[i].enabled = false;

					break;
				case 1:
					images[i].enabled = true;
					images[i].sprite = hole;
					images[i].GetComponent<Shadow>().effectDistance = new Vector2(1, -1);
					break;
				case 3:
					images[i].enabled = true;
					images[i].sprite = ball;
					images[i].GetComponent<Shadow>().effectDistance = new Vector2(4, -4);
					break;
			}
		}

	}
	public void ShowLevel(MarbleLevel level)
	{
		activeLevel = level;
		textLevelName.text = level.name;

		for (int i = 0; i < level.cells.Length; i++)
		{
			switch (level.cells[i])
			{
				case 0:
					images[i].enabled = false;

					break;
				case 1:
					images[i].enabled = true;
					images[i].sprite = hole;
					images[i].GetComponent<Shadow>().effectDistance = new Vector2(1, -1);
					break;
				case 3:
					images[i].enabled = true;
					images[i].sprite = ball;
					images[i].GetComponent<Shadow>().effectDistance = new Vector2(4, -4);
					break;

			}
		}
	}
}
