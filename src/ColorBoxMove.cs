/*
 * Flies a box from startPosition to endPosition as move rises from 0 to 1 at speed per second,
 * lifting it by moveCurve, spinning it once and scaling it by scaleCurve. On arrival it hands
 * itself to SudokuTable.CreateBox and destroys itself.
 */
using UnityEngine;

public class ColorBoxMove : MonoBehaviour
{
    public Vector3 startPosition;
    public Vector3 endPosition;
    public AnimationCurve moveCurve;
    public AnimationCurve scaleCurve;
    public int currentBox;
    public int id;
    float move;
    Vector3 angle;
    Vector3 scale;
    public float speed;

    /// <summary>
    /// Counts live instances: raised in Awake and lowered just before the box is destroyed.
    /// </summary>
    public static int counter = 0;

    void Awake()
    {
        move = 0;
        angle = Vector3.zero;
        scale = Vector3.one;

        counter++;
    }

	void Update()
	{
        move += Time.deltaTime * speed;

        if (move > 1)
        {
            SudokuTable.Instance.CreateBox(this);
            counter--;
            Destroy(gameObject);
            return;
        }

        Vector3 shiftMove = startPosition + (endPosition - startPosition) * move;
        shiftMove.y += moveCurve.Evaluate(move) * 100;
        angle.z = move * 360;
        transform.position = shiftMove;
        transform.localEulerAngles = angle;
        scale.x = scale.y = 1 + scaleCurve.Evaluate(move);
        transform.localScale = scale;
	}
}
