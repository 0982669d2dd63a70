// Stand-in for UnityEngine.Collider2D, BoxCollider2D and PolygonCollider2D (all axis-aligned boxes).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 m_Offset;
        [SerializeField] private bool m_IsTrigger;

        public Vector2 offset { get => m_Offset; set => m_Offset = value; }

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        // The body on this object or the nearest parent.
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        // World box: transform position + offset, size scaled by lossyScale; rotation ignored.
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 pos = transform.position;
                Vector2 size = LocalSize;
                Vector3 center = new Vector3(pos.x + m_Offset.x * scale.x, pos.y + m_Offset.y * scale.y, pos.z);
                return new Bounds(center, new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
            }
        }

        internal virtual Vector2 LocalSize => Vector2.one;
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Vector2 size { get => m_Size; set => m_Size = value; }

        internal override Vector2 LocalSize => m_Size;
    }

    // The polygon is treated as a box of `size` (not a Unity member).
    public class PolygonCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 LocalSize => size;
    }
}
