/*
 * Each frame sets this shadow's scale to parentObject's scale enlarged by 5%, so a parent at scale
 * 1 gives 1.05 and the shadow stays slightly larger than the card it follows.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Component for background card shadow
/// </summary>
public class ThemeBackShadow : MonoBehaviour {
    public GameObject parentObject;

    private Vector3 scale;

    private void Awake() {
        scale = transform.localScale;
        transform.localScale = scale;
    }

    void Update() {
        scale = parentObject.transform.localScale * 1.05f;
        transform.localScale = scale;
    }
}
