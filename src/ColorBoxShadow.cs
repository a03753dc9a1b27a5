/*
 * Runs the same arc, spin and scale path as a flying color box, but only destroys itself when move
 * passes 1 and notifies no table.
 */
using UnityEngine;

public class ColorBoxShadow : MonoBehaviour
{
    public Vector3 startPosition;
    public Vector3 endPosition;
    public AnimationCurve moveCurve;
    public AnimationCurve scaleCurve;
    float move;
    Vector3 angle;
    Vector3 scale;
    public float speed;

    void Awake()
    {
        move = 0;
        angle = Vector3.zero;
        scale = Vector3.one;
    }

    void Update()
    {
        move += Time.deltaTime * speed;

        if (move > 1)
        {
            Destroy(gameObject);
            return;
        }

        // Linear blend plus a lift of 100 times the moveCurve value; angle.z makes one full turn
        // over the flight, e.g. 180 degrees at move 0.5.
        Vector3 shiftMove = startPosition + (endPosition - startPosition) * move;
        shiftMove.y += moveCurve.Evaluate(move) * 100;
        angle.z = move * 360;
        transform.position = shiftMove;
        transform.localEulerAngles = angle;
        scale.x = scale.y = 1 + scaleCurve.Evaluate(move);
        transform.localScale = scale;
    }
}
