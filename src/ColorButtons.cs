/*
 * Keeps the color picker for the sudoku table. Button stores the chosen index and sprite and moves
 * a marker image over the chosen button, and MarkButton toggles mark mode. Outside mark mode,
 * UpdateButtonState hides colors whose filledColors count reached 9. If the active color is
 * hidden, it moves the selection to the first color still below 9 through FindFirstPossible. In
 * mark mode every button stays visible.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ColorButtons : MonoBehaviour
{
    public List<Button> buttons = new List<Button>();
    public Image activeMark;
    public Sprite activeSprite;
    /// <summary>
    /// Static so other scripts can read the chosen index; Awake resets it to 0 for each scene load.
    /// </summary>
    public static int activeColor = 0;
    public static ColorButtons Instance { get; private set; }
    AudioSource audioS;
    public Button markButton;
    public Sprite[] markSpriteActive;
    public Sprite[] markSpriteInActive;
    public Image markPenImage;
    public void Awake()
    {
        Instance = this;
        activeColor = 0;
        activeSprite = buttons[0].image.sprite;
        audioS = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Picks the lowest color index with fewer than 9 placed. If all nine are full, it hides the
    /// marker and leaves activeColor unchanged.
    /// </summary>
    public void FindFirstPossible()
    {
        for (int i = 0; i < 9; i++)
        {
            if (SudokuTable.Instance.filledColors[i] < 9)
            {
                Button(i);
                return;
            }
        }
        activeMark.enabled = false;
    }
    public void UpdateButtonState()
    {
        activeMark.enabled = true;
        if (SudokuTable.Instance.isMarking)
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].gameObject.SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                if (SudokuTable.Instance.filledColors[i] < 9)
                {
                    buttons[i].gameObject.SetActive(true);
                }
                else
                {
                    buttons[i].gameObject.SetActive(false);
                    if (activeColor == i)
                    {
                        FindFirstPossible();
                    }
                }
            }
        }

    }
    /// <summary>
    /// count indexes buttons and becomes activeColor; the marker jumps to that button's world
    /// position and the button's sprite becomes the active sprite.
    /// </summary>
    public void Button(int count)
    {
        Vector3 newPosition = buttons[count].transform.position;
        activeMark.enabled = true;
        activeMark.transform.position = newPosition;
        activeSprite = buttons[count].image.sprite;
        activeColor = count;
        SudokuTable.Instance.SetupActiveSize();
        audioS.Play();
    }

    /// <summary>
    /// Flips the table's isMarking flag and swaps both sprites (index 0 for the button, 1 for the
    /// pen), then refreshes button visibility for the new mode.
    /// </summary>
    public void MarkButton()
    {
        if (SudokuTable.Instance.isMarking)
        {
            SudokuTable.Instance.isMarking = false;
            markButton.image.sprite = markSpriteInActive[0];
            markPenImage.sprite = markSpriteInActive[1];
            audioS.Play();
            UpdateButtonState();
        }
        else
        {
            SudokuTable.Instance.isMarking = true;
            markButton.image.sprite = markSpriteActive[0];
            markPenImage.sprite = markSpriteActive[1];
            audioS.Play();
            UpdateButtonState();
        }
    }

}
