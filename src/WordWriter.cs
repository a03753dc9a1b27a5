/*
 * Collects the letters of the current guess in the TextMeshPro text on the same object; Clear
 * submits a non-empty guess to the game manager's CheckWord and then empties it. Word can be used
 * only after Start has found that text component.
 */
using UnityEngine;
using TMPro;

public class WordWriter : MonoBehaviour
{
	public static WordWriter Instance { get; private set; }

	TextMeshProUGUI textWord;

	public string Word
	{
		get {  return textWord.text; }
		set { textWord.text = value; }
	}

	public void Add(string c)
	{
		Word += c;
	}

	public void Clear()
	{
		if (!string.IsNullOrEmpty(Word))
		{
			WordSnackGameManager.Instance.CheckWord(Word);
			Word = string.Empty;
		}
	}

	// Use this for initialization
	void Start()
	{
		Instance = this;

		textWord = GetComponent<TextMeshProUGUI>();
	}
}
