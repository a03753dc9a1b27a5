/*
 * A singleton UI line that traces the current letter selection. Each selected letter adds a fixed
 * vertex, and a trailing last vertex follows the claiming finger every frame. BigLetter adds
 * points and clears them; Update moves the end point.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using System.Collections.Generic;

public class TouchLine : MonoBehaviour
{
    public static TouchLine Instance
    {
        get;
        private set;
    }

    UILineRenderer lineRenderer;

    RectTransform rectTransform;

    private void Awake()
    {
        // The last TouchLine to run Awake becomes Instance.
        Instance = this;
        lineRenderer = GetComponent<UILineRenderer>();
        rectTransform = GetComponent<RectTransform>();
    }

    public void AddPoint(Vector2 p)
    {
        // The screen or world point is converted into this RectTransform's local space, which is
        // where the line renderer's points live.
        p = rectTransform.InverseTransformPoint(p);
        List<Vector2> points = new List<Vector2>(lineRenderer.Points);
        // The last entry is always the moving end point. The first call adds p twice so one copy
        // stays fixed and the other can follow the finger. Later points are inserted before it:
        // [A, A'] plus B becomes [A, B, A'].
        if(points.Count == 0)
        {
            points.Add(p);
            points.Add(p);
        }
        else
        {
            points.Insert(points.Count - 1, p);
        }

        lineRenderer.Points = points.ToArray();
    }

    public void ClearPoints()
    {
        if(lineRenderer.Points.Length > 0)
        {
            lineRenderer.Points = new Vector2[] { };
        }
    }

    /// <summary>
    /// Writes straight into the existing array and then calls SetAllDirty. The array reference does
    /// not change, so the renderer must be told to redraw.
    /// </summary>
    public void UpdatePoint(Vector2 p)
    {
        if(lineRenderer.Points != null && lineRenderer.Points.Length > 0)
        {
            Vector2 np = rectTransform.InverseTransformPoint(p);
            lineRenderer.Points[lineRenderer.Points.Length - 1] = np;
            lineRenderer.SetAllDirty();
        }
    }

    void MultiTouchControl()
    {
        foreach (Touch touch in Input.touches)
        {
            // Only the touch whose fingerId equals BigLetter.fingerId moves the line. While that
            // is -1, no touch matches.
            if(touch.fingerId == BigLetter.fingerId)
            {
                UpdatePoint(touch.position);
            }
        }
    }

    void MouseTouchControl()
    {
        if(Input.GetMouseButton(0))
        {
            UpdatePoint(Input.mousePosition);
        }
    }

    private void Update()
    {
        MultiTouchControl();
    }
}
