/*
 * Gathers every FigurePath2D on this object and its children once in Awake and treats them as one
 * pool of vertices addressed by id. Count sums their sizes, and the getters return the first
 * path's match.
 */
namespace FigurePath
{
    using UnityEngine;

    public class FigureController2D : MonoBehaviour
    {

        private FigurePath2D[] paths;

        private void Awake()
        {
            paths = GetComponentsInChildren<FigurePath2D>();
        }

        public int Count
        {
            get
            {
                int count = 0;
                foreach (var path in paths)
                    count += path.Count;

                return count;
            }
        }

        public Vector2 GetPosition(int index)
        {
            for (int i = 0; i < paths.Length; i++)
            {
                // Paths are searched in child order, so an id repeated in a later path is never
                // reached.
                var vertex = paths[i].GetVertex(index);
                if (vertex != null)
                    return paths[i].transform.localToWorldMatrix.MultiplyPoint3x4(vertex.Position);
            }

            // An id found in no path gives the origin, indistinguishable from a vertex at (0,0).
            return Vector2.zero;
        }

        public float GetRotation(int index)
        {
            for (int i = 0; i < paths.Length; i++)
            {
                var vertex = paths[i].GetVertex(index);
                if (vertex != null)
                    return vertex.Rotation;
            }

            return 0;
        }
    }
}
