/*
 * Holds only a public list of SmallColorBox components for other scripts.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorMarks : MonoBehaviour
{
    public List<SmallColorBox> colorBoxes = new List<SmallColorBox>();
}
