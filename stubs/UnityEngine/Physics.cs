// Stand-in for Unity's Collider, Collider2D and BoxCollider2D (engine part): shapes that keep their size and
// answer point tests; there is no physics simulation.
namespace UnityEngine
{
    public class Collider : Component
    {
    }

    public class Collider2D : Behaviour
    {
        // Whether the world point lies inside the collider.
        public virtual bool OverlapPoint(Vector2 point)
        {
            return false;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        public override bool OverlapPoint(Vector2 point)
        {
            if (!isActiveAndEnabled)
                return false;
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Mathf.Abs(local.x) <= m_Size.x * 0.5f && Mathf.Abs(local.y) <= m_Size.y * 0.5f;
        }
    }
}
