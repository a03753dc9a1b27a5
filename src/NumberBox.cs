/*
 * Sudoku cell view holding a number, its grid place and a scale animation. SetShow grows it in
 * from zero; afterwards Update runs a sine pulse whenever angle is set positive from outside, then
 * settles back to the base scale. Locked cells keep a base scale of 0.9 while they hold the active
 * number and 0.8 otherwise.
 */
using UnityEngine;
using TMPro;


public class NumberBox : MonoBehaviour
{
    public NumberMarks numberMarks;
    public TMP_Text numberText;
    public int boxNumber;
    public bool isLocked;
    public float angle;
    public int x, y, t;
    public float size = 0.2f;
    public float speed = 2;
    Vector3 scale;

    float move;
    bool isShow;

    /// <summary>
    /// t is the row-major 3x3 block index, e.g. cell (7, 4) is in block 2 + 1*3 = 5.
    /// </summary>
    public void SetGridInfo(int xpos, int ypos)
    {
        x = xpos;
        y = ypos;
        int bigX = xpos / 3;
        int bigY = ypos / 3;
        t = bigX + bigY * 3;
    }
    
    public void SetShow()
    {
        transform.localScale = Vector3.zero;
        isShow = true;
        move = 1;
    }
    /// <summary>
    /// Every call resets the base scale to 1. An active number hides the marks, while an inactive
    /// one clears the text and lets the marks refresh.
    /// </summary>
    public void SetNumber(int number, bool isActive)
    {
        scale = Vector3.one;
        boxNumber = number;
        if (isActive)
        {
            numberText.text = number.ToString();
            numberMarks.gameObject.SetActive(false);
        }
        else
        {
            numberText.text = string.Empty;
            numberMarks.CheckIsUsed();
        }
    }
    public void SetLock(bool isLock)
    {
        isLocked = isLock;
        if (boxNumber == NumberButtons.activeNumber + 1)
            scale = new Vector3(0.9f, 0.9f, 0.9f);
        else
            scale = new Vector3(0.8f, 0.8f, 0.8f);
    }
    public void SetNumberMarksValue(int number)
    {
        numberMarks.SetNumber(number);
    }
    public void SetNumberMarks(NumberMarks nm, bool isActive)
    {
        numberMarks = nm;
        nm.gameObject.SetActive(isActive);
    }
    public void SetTextColor(Color c)
    {
        numberText.color = c;
    }

    /// <summary>
    /// Sets speed to 1 here in place of the field's initial 2, and the cell starts invisible at
    /// scale zero until SetShow.
    /// </summary>
    void Awake()
    {
        numberText = GetComponent<TMP_Text>();
        speed = 1;
        transform.localScale = Vector3.zero;
    }

    void Update()
    {

        if (isShow)
        {
            // The remainder drops by 10% per frame, so about 66 frames pass before it falls under
            // 0.001.
            move *= 0.9f;
            float shift = 1.0f - move;
            transform.localScale = scale*shift;
            if (move < 0.001)
            {
                transform.localScale = scale;
                isShow = false;
            }
        }
        else
        {
            if (isLocked)
            {
                if (boxNumber == NumberButtons.activeNumber + 1)
                    scale = new Vector3(0.9f, 0.9f, 0.9f);
                else
                    scale = new Vector3(0.8f, 0.8f, 0.8f);
            }
            angle -= Time.deltaTime * 360 * speed;
            if (angle < 0)
            {
                // Parking at -1 keeps the pulse finished until angle is raised again.
                angle = -1;
                transform.localScale = scale;
            }
            else
            {
                float s = 1 + Mathf.Sin(angle * Mathf.Deg2Rad) * (size);
                Vector3 size3 = scale * s;
                transform.localScale = size3;
            }
        }
    }
}
