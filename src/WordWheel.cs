/*
 * Lays a word's letters out as a ring of BigLetter objects in shuffled order and animates them.
 * Create spawns and places the letters, and Update runs the current state: Show and Hide expand or
 * collapse the ring while fading and spinning it. Shuffle chains OrderHide, Reorder and OrderShow
 * to collapse, reshuffle and expand again without fading. Clear destroys the letters, so callers
 * clear before creating a new word.
 */
using System.Collections.Generic;
using UnityEngine;

public class WordWheel : MonoBehaviour
{
	public enum State : int
	{
		None,
		Show,
		Hide,
		OrderHide,
		OrderShow
	}


	private List<BigLetter> letters = new List<BigLetter>();
	public BigLetter letterPrefab;

	private RectTransform rectTransform;

	public string Word { get; private set; }

	public int Count
	{
		get { return Word != null ? Word.Length : 0; }
	}


	private float rotation;

	/// <summary>
	/// Animation progress from 0, collapsed at the center, to 1, at full radius; each animated
	/// state changes it by 3 per second, so a transition takes about a third of a second.
	/// </summary>
	public float move;

	private float angle;

	private float radius = 100;

	private State state;

	void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
	}

	/// <summary>
	/// Angles are in degrees, measured clockwise from straight up: 0 gives (0, 1) and 90 gives (1,
	/// 0).
	/// </summary>
	public Vector2 GetDirection(float angle)
	{
		angle = angle * Mathf.Deg2Rad;

		return new Vector2(Mathf.Sin(angle), Mathf.Cos(angle));
	}

	int SortByValue(BigLetter a, BigLetter b)
	{
		if (a.Value < b.Value) return -1;
		if (a.Value > b.Value) return 1;
		return 0;
	}

	int RandomValue(int max)
	{
		return Random.Range(0, 99999) % max;
	}

	public void Hide()
	{
		state = State.Hide;
	}

	public void Create(string word)
	{
		Word = word;

		// Spaces the letters evenly using integer division. For a five-letter word the step is 72
		// degrees and the first letter sits at -36, so the letters land at -36, 36, 108, 180 and
		// 252.
		angle = 360 / Count;

		float degree = -angle * 0.5f;

		for (int i = 0; i < word.Length; i++)
		{
			BigLetter letter = Instantiate<BigLetter>(letterPrefab);
			// Random sort keys from 0 to 998; sorting by them shuffles the letters before
			// placement.
			letter.Value = RandomValue(999);

			letter.Character = word[i].ToString();
			letter.transform.SetParent(transform);

			letters.Add(letter);
		}

		letters.Sort(SortByValue);

		for (int i = 0; i < word.Length; i++)
		{
			BigLetter letter = letters[i];
			letter.Direction = GetDirection(degree + (angle * i));

			// Letters start at the center, and Update moves them out along Direction as move
			// grows.
			letter.Position = Vector2.zero;
			letter.Rotation = Random.Range(-20f, 20f);
		}

		move = 0;
		state = State.Show;
	}

	public void Shuffle()
	{
		SoundPlayer.PlaySound("accept", 1);

		state = State.OrderHide;
	}

	public void Reorder()
	{
		SoundPlayer.PlaySound("loop", 1);

		angle = 360 / Count;

		float degree = -angle * 0.5f;

		for (int i = 0; i < letters.Count; i++)
		{
			letters[i].Value = RandomValue(999);
		}

		letters.Sort(SortByValue);

		for (int i = 0; i < letters.Count; i++)
		{
			BigLetter letter = letters[i];
			letter.Direction = GetDirection(degree + (angle * i));

			letter.Position = Vector2.zero;
			letter.Rotation = Random.Range(-20f, 20f);
		}
	}

	public void Clear()
	{
		for (int i = 0; i < letters.Count; i++)
		{
			Destroy(letters[i].gameObject);
		}

		letters.Clear();
	}

	void Update()
	{
		switch (state)
		{
			case State.Show:

				move = Mathf.Clamp01(move + Time.deltaTime * 3);

				for (int i = 0; i < letters.Count; i++)
				{
					BigLetter letter = letters[i];

					letter.Position = letter.Direction * radius * move;
					letter.Alpha = move;
				}

				// The wheel turns one full revolution over the animation and ends upright at move
				// 1.
				rectTransform.rotation = Quaternion.Euler(0, 0, move * 360);

				if (move >= 1)
				{
					state = State.None;
				}

				break;

			case State.Hide:

				move = Mathf.Clamp01(move - Time.deltaTime * 3);

				for (int i = 0; i < letters.Count; i++)
				{
					BigLetter letter = letters[i];

					letter.Position = letter.Direction * radius * move;
					letter.Alpha = move;
				}

				rectTransform.rotation = Quaternion.Euler(0, 0, move * 360);

				if (move <= 0)
				{
					state = State.None;
				}

				break;

			case State.OrderHide:

				move = Mathf.Clamp01(move - Time.deltaTime * 3);

				for (int i = 0; i < letters.Count; i++)
				{
					BigLetter letter = letters[i];

					letter.Position = letter.Direction * radius * move;
				}

				rectTransform.rotation = Quaternion.Euler(0, 0, move * 360);

				if (move <= 0)
				{
					// Once collapsed, the letters are reshuffled and given new directions before
					// expanding again, so the swap happens out of sight.
					state = State.OrderShow;
					Reorder();

				}

				break;

			case State.OrderShow:

				move = Mathf.Clamp01(move + Time.deltaTime * 3);

				for (int i = 0; i < letters.Count; i++)
				{
					BigLetter letter = letters[i];

					letter.Position = letter.Direction * radius * move;
				}

				rectTransform.rotation = Quaternion.Euler(0, 0, move * 360);

				if (move >= 1)
				{
					state = State.None;
				}

				break;

			default: break;
		}
	}
}
