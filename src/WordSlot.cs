/*
 * Shows one answer word using a pool of child SnackLetters that Init collects. CreateWord assigns
 * characters to the first pool slots, shows those tiles with their text hidden and starts a pop-in
 * scale. GiveAHint reveals letters one by one, and ShowText reveals all of them. Init must run
 * before CreateWord, because CreateWord and HideLetters index letterItems. Update finishes the
 * pop-in before it plays any ScaleAnimation wobble.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class WordSlot : MonoBehaviour
{
    public List<SnackLetter> letterList = new List<SnackLetter>();

    public SnackLetter[] letterItems;

    Vector3 scale;

    float move;

    public string word
    {
        get;
        private set;
    }

    /// <summary>
    /// Reads word, which stays null until CreateWord has run.
    /// </summary>
    public int Lenght
    {
        get
        {
            return word.Length;
        }
    }

    public bool Solved
    {
        get;
        set;
    }

    RectTransform rectTransform;

    public bool isAnim;

    public float animTime;

    public float animSize;

    float maxTime;

    bool animStart;

    public bool Visible
    {
        get
        {
            return gameObject.activeSelf;
        }
        set
        {
            gameObject.SetActive(value);
        }
    }

    public void Init()
    {
        rectTransform = GetComponent<RectTransform>();
        // Passing true includes inactive children, so hidden tiles are still found.
        letterItems = GetComponentsInChildren<SnackLetter>(true);
        HideLetters();
    }

    void HideLetters()
    {
        for(int k = 0; k < letterItems.Length; k++)
        {
            letterItems[k].Visible = false;
        }
    }

    /// <summary>
    /// Same countdown as BigLetter's wobble: t = 720 lasts one second. The x and y scale are offset
    /// by sin(timer in degrees) * s * timer/t.
    /// </summary>
    public void ScaleAnimation(float t, float s)
    {
        maxTime = t;
        animTime = t;
        animSize = s;
        isAnim = true;
    }

    /// <summary>
    /// Reveals the first hidden letter in order. Solved becomes true when that letter is the last
    /// one. Example: with "CAT" and C already shown, one call reveals A and returns false; the next
    /// reveals T and returns true. If every letter is already shown, it returns false.
    /// </summary>
    public bool GiveAHint()
    {
        for(int k = 0; k < letterList.Count; k++)
        {
            SnackLetter item = letterList[k];
            if(!item.Active)
            {
                item.Active = true;
                if(item == letterList[letterList.Count-1])
                {
                    Solved = true;
                }
                return Solved;
            }
        }
        return false;
    }

    public void CreateWord(string wrd)
    {
        // Hiding the whole pool first removes tiles left over from a longer previous word.
        HideLetters();
        animStart = true;
        letterList.Clear();
        Solved = false;
        word = wrd;

        for (int k = 0; k < word.Length; k++)
        {
            string str = word[k].ToString();

            // The pool needs at least word.Length tiles, since each character takes the tile at
            // the same index.
            SnackLetter letterTemp = letterItems[k];

            letterTemp.letter.text = str;
            letterTemp.Visible = true;
            // After Init and with the text disabled, SnackLetter's scale follows move, which is
            // already 1, so an empty full-size tile appears.
            letterTemp.Init();
            letterTemp.Active = false;

            letterList.Add(letterTemp);
        }

        scale = Vector3.one;
        move = 1f;
    }

    public void ShowText()
    {
        for (int k = 0; k < letterList.Count; k++)
        {
            letterList[k].Active = true;
        }
    }

    private void Update()
    {
        if(animStart)
        {
            move *= 0.9f;
            // With a 0.9 decay per frame, move drops below 0.01 after about 44 frames. The scale
            // then snaps exactly to scale.
            Vector3 sc = scale * (1f - move);

            transform.localScale = sc;

            if(move < 0.01f)
            {
                animStart = false;
                transform.localScale = scale;
            }
        }
        else
        {
            // A ScaleAnimation requested during the pop-in keeps isAnim set and plays once the
            // pop-in ends.
            if(isAnim)
            {
                animTime -= Time.deltaTime * 720;

                if(animTime < 0)
                {
                    isAnim = false;
                }

                Vector3 sc = scale;
                float sm = Mathf.Sin(animTime*Mathf.Deg2Rad)*animSize*(animTime/maxTime);
                sc.x += sm;
                sc.y += sm;

                transform.localScale = sc;
            }
            else
            {
                transform.localScale = scale;
            }
        }
    }
}
