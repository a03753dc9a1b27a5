// Stand-in for Unity's UnityEngine.Rect and Bounds: plain 2D rectangles and axis-aligned boxes.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        [SerializeField] private float m_XMin;
        [SerializeField] private float m_YMin;
        [SerializeField] private float m_Width;
        [SerializeField] private float m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        public Rect(Vector2 position, Vector2 size)
            : this(position.x, position.y, size.x, size.y)
        {
        }

        /// <summary>
        /// These are read-only here, unlike Unity, where x, y, width, height and the min and max
        /// edges can be set.
        /// </summary>
        public float x { get { return m_XMin; } }
        public float y { get { return m_YMin; } }
        public float width { get { return m_Width; } }
        public float height { get { return m_Height; } }

        public Vector2 position { get { return new Vector2(m_XMin, m_YMin); } }
        public Vector2 size { get { return new Vector2(m_Width, m_Height); } }

        public float xMin { get { return m_XMin; } }
        public float xMax { get { return m_XMin + m_Width; } }
        public float yMin { get { return m_YMin; } }
        public float yMax { get { return m_YMin + m_Height; } }
    }

    [Serializable]
    public struct Bounds
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Extent;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extent = size * 0.5f;
        }

        /// <summary>
        /// These are read-only here, unlike Unity's settable ones.
        /// </summary>
        public Vector3 center { get { return m_Center; } }
        public Vector3 size { get { return m_Extent * 2f; } }
        public Vector3 extents { get { return m_Extent; } }
    }
}
