/*
 * Builds one SnackLetter child per character of word in Awake, with each letter's text object
 * hidden until ShowText. The word object itself pops in from zero scale as move decays by 0.9 per
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class SnackWord : MonoBehaviour
{
    public string word;

    public SnackLetter letterPrefab;

    public List<SnackLetter> letterList = new List<SnackLetter>();

    Vector3 scale;

    float move;

    private void Awake()
    {
        CreateWord(word);
    }

    /// <summary>
    /// New letters are appended to letterList without clearing it, so a second call adds letters
    /// after the existing ones.
    /// </summary>
    public void CreateWord(string wrd)
    {
        word = wrd;

        for (int k = 0; k < word.Length; k++)
        {
            string str = word[k].ToString();

            SnackLetter letterTemp = Instantiate(letterPrefab);
            letterTemp.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
            letterTemp.letter.text = str;
            letterTemp.transform.SetParent(transform);
            // Only the text object is hidden; the SnackLetter itself stays in the hierarchy.
            letterTemp.letter.gameObject.SetActive(false);

            letterList.Add(letterTemp);
        }

        scale = Vector3.one;
        move = 1f;
    }

    public void ShowText()
    {
        for (int k = 0; k < letterList.Count; k++)
        {
            letterList[k].letter.gameObject.SetActive(true);
        }
    }

    private void Update()
    {
        move *= 0.9f;
        // Example: move becomes 0.9 on the first frame, giving scale 0.1, and about 0.65 after ten
        // frames.
        Vector3 sc = scale * (1f - move);

        transform.localScale = sc;
    }
}
