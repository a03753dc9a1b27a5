/*
 * PathVertex is one id-tagged point with a rotation, and FigurePath2D keeps an inspector-editable
 * list of them in its object's local space. Each lookup scans the list in order and returns the
 * first vertex whose id matches. When none matches, it falls back to null, a zero vector or zero
 * rotation. In the editor the vertices are drawn as red segments in world space.
 */
namespace FigurePath
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [Serializable]
	public class PathVertex
	{
		/// <summary>
		/// Lookup key only; nothing keeps it unique, so duplicates resolve to the earliest entry.
		/// </summary>
		public int Id;
		public Vector2 Position;
		public float Rotation;
	}

    [Serializable]
    public class FigurePath2D : MonoBehaviour
    {
        public bool Closed = true;
        [SerializeField]
        public List<PathVertex> mVertexes = new List<PathVertex>();
	
		public int Count
		{
			get
			{
				return mVertexes.Count;
			}
		}

		public IList<PathVertex> GetVertexes()
		{
			// Returns the live list itself, so changes made through it alter this path.
			return mVertexes;
		}

		private void OnDrawGizmos()
		{
			Matrix4x4 mat = transform.localToWorldMatrix;

			if (Count > 0)
			{
				Vector3 prevPosition = mat.MultiplyPoint3x4(mVertexes[0].Position);

				// Starts at 1 to pair each vertex with its predecessor; one vertex draws nothing.
				for (int i = 1; i < mVertexes.Count; i ++)
				{
					Vector3 currentPosition = mat.MultiplyPoint3x4(mVertexes[i].Position);
					Gizmos.color = new Color(1, 0, 0, 1);
					Gizmos.DrawLine(prevPosition, currentPosition);

					prevPosition = currentPosition;
				}
			}
		}

		public PathVertex GetVertex(int id)
		{
			foreach (var vertex in mVertexes)
				if (vertex.Id == id)
					return vertex;
			return null;
		}

		public Vector2 GetPosition(int id)
		{
			foreach (var vertex in mVertexes)
				if (vertex.Id == id)
					return vertex.Position;
			return Vector2.zero;
		}

		public float GetRotation(int id)
		{
			foreach (var vertex in mVertexes)
				if (vertex.Id == id)
					return vertex.Rotation;
			return 0;
		}
	}
}
