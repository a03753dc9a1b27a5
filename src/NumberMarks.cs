/*
 * Holds one cell's pencil marks as SmallNumberBox toggles and keeps its game object visible only
 * while at least one mark is on. SudokuTable2 creates one per cell in Start and clears them all on
 * reset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NumberMarks : MonoBehaviour
{
    public List<SmallNumberBox> boxes = new List<SmallNumberBox>();

    /// <summary>
    /// Turns every mark off and hides the group.
    /// </summary>
    public void Clear()
    {
        for(int a = 0; a < boxes.Count; a++)
        {
            boxes[a].isActive = false;
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the group if any mark is on, otherwise hides it.
    /// </summary>
    public void CheckIsUsed()
    {
        int filledBoxes = 0;

        for (int a = 0; a < boxes.Count; a++)
        {
            if (boxes[a].isActive)
            {
                filledBoxes++;
            }
        }

        if (filledBoxes > 0)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Toggles the mark at index (0-based into boxes) and plays the same sound either way. It then
    /// recounts, so removing the last mark hides the group.
    /// </summary>
    public void SetNumber(int index)
    {
        if(boxes[index].isActive)
        {
            SoundPlayer.PlaySound("accept", 1.0f);
            boxes[index].isActive = false;
        }
        else
        {
            SoundPlayer.PlaySound("accept", 1.0f);
            boxes[index].isActive = true;
        }

        int filledBoxes = 0;

        for (int a = 0; a < boxes.Count; a++)
        {
            if(boxes[a].isActive)
            {
                filledBoxes++;
            }
        }

        if (filledBoxes > 0)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
