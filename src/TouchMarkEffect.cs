using CardGameSystem;
using UnityEngine;


public class TouchMarkEffect : MonoBehaviour
{
    public GameObject touchEffect; // Reference to the Particle-Object 
    private bool ShowMark;

    private void Awake()
    {
        // Read once at start, so a change to the setting applies only to effects created after it.
        ShowMark = GameControlSettings.TouchMark;
    }

    // Update is called once per frame
    void Update()
    {
        if (ShowMark && Input.GetMouseButtonUp(0))
        {
            // The assignment to Vector2 drops z, so the mark is placed at z = 0.
            Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            GameObject go = Instantiate(touchEffect);
            go.transform.SetPositionAndRotation(pos, Quaternion.identity); // Set the postion to the location within the world that you clicked
        }
    }
}
