/*
 * Unity components for the game-selection screen. Hand sways, pulses and fades a UI image, then
 * destroys it. SelectBox holds a horizontal offset for a button's container. SelectButton wraps a
 * button's child images and label and forwards clicks to SelectGamePanel.Instance, which scrolls
 * by the box offset.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class Hand : MonoBehaviour
{
	Vector3 positionD;
	Vector3 positionS;
	Vector3 scaleD;
	Vector3 scaleS;
	RectTransform rt;
	Image picture;
	Color c;
	public float timeLenght = 5.0f;
	public float moveSize;
	public float scaleSize;
	public bool isAnimated = true;
	public float angleSize = -10.0f;

	/// <summary>
	/// Caches the rest position, scale and colour so each frame offsets from them rather than
	/// accumulating. Needs a RectTransform and an Image on the same object.
	/// </summary>
	void Start()
	{
		rt = GetComponent<RectTransform>();
		positionS = rt.position;
		positionD = positionS;
		scaleS = rt.localScale;
		scaleD = scaleS;
		picture = GetComponent<Image>();
		c = picture.color;
	}

	// Update is called once per frame
	void Update()
	{
		timeLenght -= Time.deltaTime;
		if (isAnimated)
		{
			// timeLenght * 360 degrees gives one full sine and cosine cycle per second of
			// countdown. For example, 4.75 s left gives sin(1710°) = -1, the far-left swing.
			float sineOffset = Mathf.Sin(timeLenght * Mathf.Deg2Rad * 360);
			positionD.x = positionS.x + sineOffset * moveSize;

			rt.position = positionD;

			float coseOffset = Mathf.Cos(timeLenght * Mathf.Deg2Rad * 360);
			scaleD.x = scaleS.x + coseOffset * scaleSize;
			scaleD.y = scaleD.x;
			rt.localScale = scaleD;

			rt.localEulerAngles = new Vector3(0f, 0f, sineOffset * angleSize);
		}

		if (timeLenght < 0)
		{
			Destroy(gameObject);
		}
		else
		{
			// Alpha follows the remaining seconds capped at 1, so the image stays opaque until the
			// last second and then fades linearly to zero.
			c.a = timeLenght;
			if (c.a > 1)
			{
				c.a = 1;
			}
			picture.color = c;
		}
	}
}

public class SelectBox : MonoBehaviour
{
	public float xPosition;

	public float Position
	{
		get { return xPosition; }
	}
}

public class SelectButton : MonoBehaviour
{
	Image imageSelected;
	Image imageNote;
	Image imageContinue;
	TextMeshProUGUI textName;
	RectTransform rectTransform;

	public bool IsSelected
	{
		get { return imageSelected.gameObject.activeSelf; }
		set { imageSelected.gameObject.SetActive(value); }
	}

	public bool HasInfo
	{
		get { return imageNote.gameObject.activeSelf; }
	}

	public bool IsContinue
	{
		get { return imageContinue.gameObject.activeSelf; }
		set { imageContinue.gameObject.SetActive(value); }
	}

	public Vector3 Position
	{
		get { return rectTransform.localPosition; }
		set { rectTransform.localPosition = value; }
	}

	public string GameName
	{
		get { return textName.text; }
	}

	public void Select()
	{
		SelectGamePanel.Instance.SelectGame(this);
	}

	public SelectBox GetBox()
	{
		Transform parent = transform.parent;
		return parent.GetComponent<SelectBox>();
	}

	/// <summary>
	/// Expects children named Info, Selection, Continue and Name. If one is missing, Find returns
	/// null and the GetComponent call throws.
	/// </summary>
	void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
		imageNote = transform.Find("Info").GetComponent<Image>();
		imageSelected = transform.Find("Selection").GetComponent<Image>();
		imageContinue = transform.Find("Continue").GetComponent<Image>();
		textName = transform.Find("Name").GetComponent<TextMeshProUGUI>();
	}
}
