/*
 * Grows the object's x and y scale from zero toward maxSize, closing 10% of the remaining gap each
 * frame.
 */
using UnityEngine;

/// <summary>
/// Component for crown small particle
/// </summary>
public class CrownSize : MonoBehaviour {
    public float maxSize;

    private Vector3 size;

    public float move;

    private void Start() {
        move = 1f;
        size = Vector3.zero;
    }

    private void Update() {
        move *= 0.9f;
        // Z stays 0 because size starts at zero and only x and y change. After one frame move is
        // 0.9, so the scale is 0.1 × maxSize.
        size.y = size.x = maxSize * (1f - move);
        transform.localScale = size;
    }
}
