/*
 * Loads a newline-separated word list, keeps lowercase copies of entries made only of letters, and
 * sorts them into lists by length from 2 to 7. It can pick random words of a given length,
 * optionally only those that can be spelled from a set of letters, each letter used at most once.
 * Words picked that way go into selectedWords, and later picks skip them until the selection is
 * reset. Awake fills the lists and logs a sample: a five-letter word with exactly two vowels, then
 * words of two to four letters built from it.
 */
using System.Collections.Generic;
using UnityEngine;


public class WordSolver : MonoBehaviour
{
	public TextAsset textAsset;

	public List<string> words_2 = new List<string>();
	public List<string> words_3 = new List<string>();
	public List<string> words_4 = new List<string>();
	public List<string> words_5 = new List<string>();
	public List<string> words_6 = new List<string>();
	public List<string> words_7 = new List<string>();

	List<string> selectedWords = new List<string>();



	// Use this for initialization
	void Awake () 
	{
		SetupWords();
	}

	public static bool IsAllLetters(string s)
	{
		foreach (char c in s)
		{
			if(!char.IsLetter(c))
			{
				return false;
			}
		}

		return true;
	}

	void SetupWords()
	{
		// Splits on either line ending and drops empty entries, so blank lines are ignored.
		string[] words = textAsset.text.Split(new string[] { "\n", "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);

		for (int i = 0; i < words.Length; i++)
		{
			// Entries holding any non-letter, such as a space or hyphen, are skipped; lengths
			// outside 2 to 7 fall through the switch and are dropped.
			if (!IsAllLetters(words[i])) continue;

			switch (words[i].Length)
			{
				case 2: words_2.Add(words[i].ToLower()); break;
				case 3: words_3.Add(words[i].ToLower()); break;
				case 4: words_4.Add(words[i].ToLower()); break;
				case 5: words_5.Add(words[i].ToLower()); break;
				case 6: words_6.Add(words[i].ToLower()); break;
				case 7: words_7.Add(words[i].ToLower()); break;
				default: break;
			}
		}

		string main = GetString(5);

		while (CountVowels(main) != 2)
		{
			main = GetString(5);
		}

		Debug.Log("Main: " + main);

		for (int i = 0; i < 4; i++)
		{
			Debug.Log("Word: " + GetString(2, main));
			Debug.Log("Word: " + GetString(3, main));
			Debug.Log("Word: " + GetString(4, main));
		}
	}

	public void ResetSelection()
	{
		selectedWords.Clear();
	}

	public bool AlreadySelected(string s)
	{
		foreach (string str in selectedWords)
		{
			if(string.Equals(s, str))
			{
				return true;
			}
		}

		return false;
	}

	public int RandomValue(int max)
	{
		// Random.Range with ints excludes 999999, and the remainder maps the draw into 0 to max -
		// 1.
		return Random.Range(0, 999999) % max;
	}

	public string GetRandomString(List<string> list)
	{
		int r = RandomValue(list.Count);

		return list[r];
	}

	public string GetStringWithVowels(int size, int vowels)
	{
		string s = GetString(size);

		while (CountVowels(s) != vowels)
		{
			s = GetString(size);
		}

		return s;
	}

	public string GetString(int len)
	{
		switch (len)
		{
			case 2: return GetRandomString(words_2);
			case 3: return GetRandomString(words_3);
			case 4: return GetRandomString(words_4);
			case 5: return GetRandomString(words_5);
			case 6: return GetRandomString(words_6);
			case 7: return GetRandomString(words_7);
			default: break;
		}

		// Lengths outside 2 to 7 yield an empty string.
		return string.Empty;
	}

	public string GetRandomString(List<string> list, string chars)
	{
		List<string> clone = new List<string>();

		foreach (string str in list)
		{
			if(IsValid(str, chars))
			{
				clone.Add(str);
			}
		}

		if (clone.Count > 0)
		{
			int r = RandomValue(clone.Count);
			return clone[r];
		}

		return string.Empty;
	}

	public int CountVowels(string s)
	{
		// Only lowercase vowels count, which matches the lowercased word lists; y is not counted.
		char[] vowels = new char[] { 'a', 'e', 'i', 'o', 'u' };

		int count = 0;

		for (int i = 0; i < s.Length; i++)
		{
			for (int j = 0; j < vowels.Length; j++)
			{
				if(s[i] == vowels[j])
				{
					count++;
					break;
				}
			}
		}

		return count;
	}

	/// <summary>
	/// True when s was not picked before and each of its letters can be matched to a distinct
	/// unused letter of s_chars. Each match overwrites that letter with '-', so a repeated letter
	/// needs a repeat: "sees" against "seas" matches s, e and s but not the second e, giving 3 of 4
	/// and false.
	/// </summary>
	public bool IsValid(string s, string s_chars)
	{

		if(AlreadySelected(s))
		{
			return false;
		}

		char[] chars = s_chars.ToCharArray();

		int count = 0;

		for (int i = 0; i < s.Length; i++)
		{
			char c = s[i];

			for (int j = 0; j < chars.Length; j++)
			{
				if (c == chars[j])
				{
					chars[j] = '-';
					count++;


					break;
				}
			}
		}

		return count == s.Length;
	}

	public void FindWords(List<string> list, int len, string chars)
	{
		// Starts a fresh selection, and the matches found here are not added to it.
		selectedWords.Clear();

		switch (len)
		{
			case 2:	 _FindWords(words_2, list, chars); break;
			case 3:	 _FindWords(words_3, list, chars); break;
			case 4:	 _FindWords(words_4, list, chars); break;
			case 5:	 _FindWords(words_5, list, chars); break;
			case 6:	 _FindWords(words_6, list, chars); break;
			case 7:	 _FindWords(words_7, list, chars); break;
			default: break;
		}
	}

	private void _FindWords(List<string> list, List<string> result, string chars)
	{
		foreach (string str in list)
		{
			if (IsValid(str, chars))
			{
				result.Add(str);
			}
		}
	}

	public string GetString(int len, string chars)
	{
		string s = string.Empty;

		switch (len)
		{

			case 2: s = GetRandomString(words_2, chars); break;
			case 3: s = GetRandomString(words_3, chars); break;
			case 4: s = GetRandomString(words_4, chars); break;
			case 5: s = GetRandomString(words_5, chars); break;
			case 6: s = GetRandomString(words_6, chars); break;
			case 7: s = GetRandomString(words_7, chars); break;
			default: break;
		}

		// Records only successful picks, so the next GetString call with letters excludes this
		// word.
		if (!string.IsNullOrEmpty(s))
		{
			selectedWords.Add(s);
		}

		return s;
	}
}
