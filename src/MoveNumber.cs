/*
 * Animates a number flying to its target NumberBox. When move passes 1, it plays a sound and
 * writes id + 1 into the box, then starts the box's spin with angle 720, size 0.2 and speed 2. It
 * then destroys itself and reports to SudokuTable2.NumberPlaced.
 */
using UnityEngine;
using TMPro;

public class MoveNumber : MonoBehaviour
{
    public Vector3 startPosition;
    public Vector3 endPosition;
    public AnimationCurve moveCurve;
    public AnimationCurve scaleCurve;
    public TMP_Text text;
    public int currentBox;
    public int id;
    public NumberBox numberBox;
    float move;
    Vector3 angle;
    Vector3 scale;
    public float speed;

    /// <summary>
    /// Live flying numbers: raised in Awake and lowered on landing.
    /// </summary>
    public static int counter = 0;

    void Awake()
    {
        move = 0;
        angle = Vector3.zero;
        scale = Vector3.one;

        counter++;
    }

    /// <summary>
    /// id is zero-based and the text shows id + 1, e.g. index 4 displays 5, the same value
    /// SetNumber receives on landing.
    /// </summary>
    public void SetId(int index)
    {
        id = index;
        int correctId = id+1;
        text.text = correctId.ToString();
    }

	void Update()
	{
        move += Time.deltaTime * speed;

        if (move > 1)
        {
            SoundPlayer.PlaySound("place");
            numberBox.SetNumber(id + 1, true);
            numberBox.angle = 360 * 2;
            numberBox.size = 0.2f;
            numberBox.speed = 2;
            counter--;
            Destroy(gameObject);
            SudokuTable2.Instance.NumberPlaced(numberBox);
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
