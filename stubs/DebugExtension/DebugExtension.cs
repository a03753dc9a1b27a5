// Stand-in for the DebugExtension asset (editor gizmo helpers): nothing is drawn headless.
using UnityEngine;

public static class DebugExtension
{
    public static void DrawPoint(Vector3 position, float scale)
    {
    }
}
