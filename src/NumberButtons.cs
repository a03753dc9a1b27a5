/*
 * Manages the digit buttons and the pencil-mark toggle. The selected digit lives in the static
 * activeNumber (0-based). SudokuTable2 reads it to colour cells and to choose which digit a tap
 * places, and the selected button wobbles every frame. UpdateButtonState greys out digits whose
 * count in SudokuTable2.filledNumbers has reached 9 and moves the selection to the first digit
 * still open. In marking mode every button stays usable. Instance is assigned in Awake, and
 * SudokuTable2 calls in through it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NumberButtons : MonoBehaviour
{
    /// <summary>
    /// buttons[i] stands for digit i+1 and buttonColors[i] is its normal colour. Both lists are
    /// read with the same index, and UpdateButtonState also uses that index on the 9-entry
    /// filledNumbers, so neither list may hold more than 9 entries.
    /// </summary>
    public List<Button> buttons = new List<Button>();
    public List<Color> buttonColors = new List<Color>();
    public Color inActiveColor;

    public Sprite activeSprite;
    /// <summary>
    /// Static, so SudokuTable2 reads and writes the selection without a reference. It is 0-based,
    /// while cell values are 1-based, so digit 5 is activeNumber 4.
    /// </summary>
    public static int activeNumber = 0;

    public static NumberButtons Instance { get; private set; }

    public Button markButton;
    public Image markPenImage;
    public Sprite[] markSpriteActive;
    public Sprite[] markSpriteInActive;

    private AudioSource audioS;

    private float activeRotate;

    public void Awake()
    {
        Instance = this;

        activeSprite = buttons[0].image.sprite;

        audioS = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Selects the lowest digit with fewer than 9 placements through Button. If all nine are
    /// complete, the selection stays as it was.
    /// </summary>
    public void FindFirstPossible()
    {
        for(int count = 0; count < 9; count++)
        {
            if(SudokuTable2.Instance.filledNumbers[count] < 9)
            {
                Button(count);
                return;
            }
        }
    }

    /// <summary>
    /// In marking mode every button is enabled with its own colour, since marks can be set for any
    /// digit. In play mode a digit placed 9 times is greyed and disabled.
    /// </summary>
    public void UpdateButtonState()
    {
        if(SudokuTable2.Instance.isMarking)
        {
            for (int count = 0; count < buttons.Count; count++)
            {
                buttons[count].interactable = true;
                buttons[count].GetComponent<Image>().color = buttonColors[count];
            }
        }
        else
        {
            for (int count = 0; count < buttons.Count; count++)
            {
                if (SudokuTable2.Instance.filledNumbers[count] < 9)
                {
                    buttons[count].interactable = true;
                    buttons[count].GetComponent<Image>().color = buttonColors[count];
                }
                else
                {
                    // Only acts on the transition from enabled to disabled, so a button that is
                    // already disabled is not processed again.
                    if (buttons[count].interactable)
                    {
                        buttons[count].GetComponent<Image>().color = inActiveColor;
                        // This must come before FindFirstPossible. Button calls SetupBoxes, which
                        // calls back into UpdateButtonState, and the nested pass then sees this
                        // button already disabled and cannot select it again.
                        buttons[count].interactable = false;
                        if(activeNumber == count)
                        {
                            FindFirstPossible();
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Wobbles the selected button: angle = 10·sin(4t) degrees, swinging between -10 and 10 with a
    /// period of about 1.57 s.
    /// </summary>
    private void Update()
    {
        activeRotate += Time.deltaTime * 4.0f;
        float s = Mathf.Sin(activeRotate) * 10.0f;
        buttons[activeNumber].transform.localEulerAngles = new Vector3(0.0f, 0.0f, s);
    }

    /// <summary>
    /// Resets the wobble phase so the new selection starts at 0°. activeNumber is set before
    /// SetupBoxes so the cells recolour for the new digit, and every other button is straightened
    /// so the previous selection does not stay tilted.
    /// </summary>
    public void Button(int count)
    {
        activeRotate = 0.0f;

        Vector3 endPos = buttons[count].transform.position;
        activeNumber = count;
        SudokuTable2.Instance.SetupBoxes();

        audioS.Play();

        for (int a = 0; a < buttons.Count; a++)
        {
            if (a != activeNumber)
            {
                buttons[a].transform.localEulerAngles = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Straightens every button. SudokuTable2 uses this when a new puzzle starts.
    /// </summary>
    public void SetupAngle()
    {
        for (int a = 0; a < buttons.Count; a++)
        {
            buttons[a].transform.localEulerAngles = Vector3.zero;
        }
    }

    /// <summary>
    /// Passing true turns marking off and shows the inactive sprites; passing false turns it on.
    /// Index 0 of each sprite array is for markButton and index 1 for the pen image. Unlike
    /// MarkButton, this neither plays a sound nor refreshes the digit buttons.
    /// </summary>
    public void MarkButtonDefault(bool isActive)
    {
        if(isActive)
        {
            SudokuTable2.Instance.isMarking = false;
            markButton.image.sprite = markSpriteInActive[0];
            markPenImage.sprite = markSpriteInActive[1];
        }
        else
        {
            SudokuTable2.Instance.isMarking = true;
            markButton.image.sprite = markSpriteActive[0];
            markPenImage.sprite = markSpriteActive[1];
        }
    }

    /// <summary>
    /// Toggles marking mode, then refreshes the buttons, because the enabled set differs between
    /// the two modes.
    /// </summary>
    public void MarkButton()
    {
        if (SudokuTable2.Instance.isMarking)
        {
            SudokuTable2.Instance.isMarking = false;
            markButton.image.sprite = markSpriteInActive[0];
            markPenImage.sprite = markSpriteInActive[1];
            audioS.Play();
            UpdateButtonState();
        }
        else
        {
            SudokuTable2.Instance.isMarking = true;
            markButton.image.sprite = markSpriteActive[0];
            markPenImage.sprite = markSpriteActive[1];
            audioS.Play();
            UpdateButtonState();
        }
    }
}
