/*
 * A tile on the colour-lines board. It grows in with one full spin, shrinks and destroys itself
 * when isDestroy is set, and can be dragged one cell at a time. A drag past touchDistance asks
 * ColorLinesGameManager whether the neighbouring cell is free. If it is, the tile updates its map
 * coordinates and slides by maxMove. When the slide ends it calls BlockMoved. The static isBusy
 * flag is shared by all tiles.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CyveTix.Game.UI;

// Drag of block.
public class ColorLineBlock : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerClickHandler
{
	/// <summary>
	/// Set when a slide starts and cleared only in OnEndDrag, so one drag moves at most one tile by
	/// one step.
	/// </summary>
	public static bool isBusy = false;

	public TileDirection Directions;

	public int mapX;
	public int mapY;

	public Vector3 startPosition;
	public Vector3 endPosition;

	private RectTransform rt;

	private bool scaleTile = true;
	
	public bool isDestroy = false;

	public bool isStatic = false;
	public bool isMoved = false;

	public float maxMove;
	public float maxSpeed;
	public float touchDistance;

	/// <summary>
	/// Runs from 1 down to 0: 1 is startPosition and 0 is endPosition; with maxSpeed 4 a slide
	/// takes 0.25 seconds.
	/// </summary>
	float move = 0.0f;
	Vector2 moveStart;
	Vector2 moveEnd;

	float scale = 0;

	void Awake()
	{
		isDestroy = false;
		rt = GetComponent<RectTransform>();
	}

	void Start()
	{
		rt.localScale = Vector3.zero;
	}

	void Update()
	{
		if (isDestroy)
		{
			// Shrinks at 4 per second, so a full-size tile is gone after 0.25 seconds.
			scale -= Time.deltaTime * 4.0f;

			if (scale<0)
			{
				Destroy(gameObject);
				return;
			}

			rt.localScale = new Vector3(scale, scale, 1.0f);
		}

		if (scaleTile)
		{
			// Grows at 1.5 per second, reaching full size in about 0.67 seconds while turning 360
			// degrees.
			scale += Time.deltaTime * 1.5f;

			if (scale>=1.0f)
			{
				scale = 1.0f;
				scaleTile = false;
			}

			rt.localScale = new Vector3(scale, scale, 1.0f);
			rt.localRotation = Quaternion.Euler(0, 0, 360 * scale);
		}

		if (isMoved)
		{
			move-=Time.deltaTime * maxSpeed;
			if (move<0)
			{
				isMoved = false;
				move = 0.0f;
				ColorLinesGameManager.Instance.BlockMoved();
			}

			Vector3 position = endPosition + (startPosition - endPosition) * move;

			rt.transform.localPosition = position;
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if (isStatic) return;
		if (isBusy) return;
		if (isMoved) return;
		if (ColorLinesGameManager.Instance.Mode != ColorLinesGameManager.GameMode.Play) return;

		moveStart = eventData.position;
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (isStatic) return;
		if (isBusy) return;
		if (isMoved) return;
		if (ColorLinesGameManager.Instance.Mode != ColorLinesGameManager.GameMode.Play) return;

		moveEnd = eventData.position;

		float x = moveEnd.x - moveStart.x;
		float y = moveEnd.y - moveStart.y;
        
		// Horizontal moves are tested first, so a diagonal drag past both thresholds moves
		// sideways.
		if (x > touchDistance)
		{
			if (ColorLinesGameManager.Instance.CheckMove(mapX + 1, mapY))
			{
				mapX++;

				ColorLinesSounds.Instance.PlaySound(1);

                move = 1.0f;
				isMoved = true;
				isBusy = true;

				startPosition = rt.transform.localPosition;
				endPosition = rt.transform.localPosition;
				endPosition.x += maxMove;
			}
			return;
		}

		if (x < -touchDistance)
		{
			if (ColorLinesGameManager.Instance.CheckMove(mapX - 1, mapY))
			{
				mapX--;

				ColorLinesSounds.Instance.PlaySound(1);

				move = 1.0f;
				isMoved = true;
				isBusy = true;

				startPosition = rt.transform.localPosition;
				endPosition = rt.transform.localPosition;
				endPosition.x -= maxMove;
			}

			return;
		}

		if (y > touchDistance)
		{
			// Dragging up on screen lowers mapY, so map rows count downward while local y rises.
			if (ColorLinesGameManager.Instance.CheckMove(mapX, mapY - 1))
			{
				mapY--;

				ColorLinesSounds.Instance.PlaySound(1);

				move = 1.0f;
				isMoved = true;
				isBusy = true;

				startPosition = rt.transform.localPosition;
				endPosition = rt.transform.localPosition;
				endPosition.y += maxMove;
			}
			return;
		}

		if (y < -touchDistance)
		{
			if (ColorLinesGameManager.Instance.CheckMove(mapX, mapY + 1))
			{
				mapY++;

				ColorLinesSounds.Instance.PlaySound(1);

				move = 1.0f;
				isMoved = true;
				isBusy = true;

				startPosition = rt.transform.localPosition;
				endPosition = rt.transform.localPosition;
				endPosition.y -= maxMove;
			}
			return;
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		isBusy = false;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
	}
}
