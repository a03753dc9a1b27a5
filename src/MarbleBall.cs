/*
 * A draggable peg on the marble board. Starting a drag lifts the ball to the move layer and frees
 * its hole, and the ball then follows the pointer. On release, MarbleTable.FindPossibleHole picks
 * the destination and the ball eases there over about a third of a second, then checks once for
 * game end. size grows while the ball is held and shrinks otherwise, and it sets both the ball's
 * scale between minSize and maxSize and its shadow offset.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CardGameSystem;
using Shadow = UnityEngine.UI.Shadow;
public class MarbleBall : MonoBehaviour,IBeginDragHandler,IDragHandler,IDropHandler,IEndDragHandler {
	
	/// <summary>
	/// wait means at rest, move means held, stop means easing into targetHole, and check means
	/// testing once for game end before returning to wait.
	/// </summary>
	public enum marbleJob{
		wait, move, stop, check
	};

	RectTransform rt;
	public int moveIndex;
	public int currentIndex;
	public bool isMoved;
	public float maxSize;
	public float minSize;
	float size;
	public Vector2 minShadow;
	public Vector2 maxShadow;
	Vector3 scale;
	public Shadow shadow;
	MarbleHole sourceHole;
	public MarbleHole targetHole;
	float targetTimer;
	marbleJob ballJob;
	AudioSource audioS;
	public GameObject circleObj;
	GameObject showCircle;
	// Use this for initialization
	void Awake () {
		audioS = GetComponent<AudioSource>();
		rt = GetComponent<RectTransform>();

		scale = Vector3.one;
		ballJob = marbleJob.wait;
		size = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		// size changes by 3 per second, so the lift or drop takes about a third of a second.
		switch(ballJob){
		case marbleJob.wait:
			size -= Time.deltaTime*3.0f;
			if(size<0.0f){
				size = 0.0f;
			}
			break;
		case marbleJob.move:
			size += Time.deltaTime*3.0f;
			if(size>1.0f){
				size = 1.0f;

			}
			break;
		case marbleJob.stop:
			size -= Time.deltaTime*3.0f;
			if(size<0.0f){
				size = 0.0f;
			}
			targetTimer -= Time.deltaTime*3.0f;

			if(targetTimer<0.0f){
				targetTimer = 0.0f;
				// When the timer runs out, the ball snaps exactly onto the hole and returns to the
				// ball layer.
				transform.position = targetHole.transform.position;
				transform.SetParent(MarbleTable.Instance.ballLayer.transform);
				targetHole = null;
				ballJob = marbleJob.check;
			}else{
				// A targetTimer of 1 keeps the current position. Because the current position is
				// fed back each frame, the ball closes a growing share of the remaining gap and
				// eases in.
				Vector3 pos = Vector3.Lerp(targetHole.transform.position, transform.position, targetTimer);
				transform.position = pos;
			}

			break;
		case marbleJob.check:
			if(MarbleTable.Instance.CheckIsGameEnd()){
				
				MarbleTable.isGameEnd = true;
				MarbleTable.isGameStart = false;

			}
			ballJob = marbleJob.wait;
			break;
		}

		shadow.effectDistance = Vector2.Lerp(minShadow, maxShadow, size);
		
		scale.x = scale.y = Mathf.Lerp(minSize, maxSize, size);

		transform.localScale = scale;
	}

	
	/// <summary>
	/// Ignored after the game ends. The source hole is remembered so that only a move to a
	/// different hole counts. showCircle marks the starting spot during the drag.
	/// </summary>
	public void OnBeginDrag(PointerEventData eventData)
	{
		if (MarbleTable.isGameEnd == true)
			return;

		MarbleTable.isGameStart = true;

		ballJob = marbleJob.move;
		size = 0;
		transform.SetParent(MarbleTable.Instance.moveLayer.transform);
		MarbleTable.Instance.holeTable[currentIndex].isUsed = 0;
		sourceHole = MarbleTable.Instance.holeTable[currentIndex];
		targetHole = sourceHole;
		moveIndex = currentIndex;


		if(showCircle == null){
			showCircle = Instantiate<GameObject>(circleObj, transform.position, Quaternion.identity);
			showCircle.transform.position = transform.position;
		}
		showCircle.transform.SetParent(MarbleTable.Instance.ballLayer.transform);
	}


	 
	public void OnDrag(PointerEventData eventData)
	{
		if (MarbleTable.isGameEnd == true)
			return;

		Vector3 pos = Camera.main.ScreenToWorldPoint(eventData.position);
		pos.z = 0;
		transform.position = pos;

		

	}


	public void OnDrop(PointerEventData eventData)
	{

	}


	public void OnEndDrag(PointerEventData eventData)
	{
		if (MarbleTable.isGameEnd == true)
			return;


		// Only a drag that OnBeginDrag started, and so is in move, is finished here.
		if ( ballJob != marbleJob.move)
			return;

		ballJob = marbleJob.stop;
		targetTimer = 1;
		targetHole = MarbleTable.Instance.FindPossibleHole(this);		
		// FindPossibleHole may return the source hole, and such a drop is not counted as a move.
		if(sourceHole!=targetHole){
			MarbleTable.Instance.moveCounter++;
		}

		if(showCircle!=null){
			Destroy(showCircle);
		}
		
		audioS.Play();
	}
}
