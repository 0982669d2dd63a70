// Stand-in for UnityEngine.Collision2D, ContactPoint2D and RaycastHit2D.
namespace UnityEngine
{
    // What one side of a collision receives: collider/rigidbody/gameObject are the OTHER side's.
    // References are kept even when that side was just destroyed, so an exit message can still be read.
    public class Collision2D
    {
        private readonly Collider2D m_Collider;
        private readonly Rigidbody2D m_Rigidbody;
        private readonly Collider2D m_OtherCollider;
        private readonly Rigidbody2D m_OtherRigidbody;
        private readonly ContactPoint2D[] m_Contacts;

        internal Collision2D(Collider2D collider, Rigidbody2D rigidbody, Collider2D otherCollider, Rigidbody2D otherRigidbody,
            ContactPoint2D[] contacts)
        {
            m_Collider = collider;
            m_Rigidbody = rigidbody;
            m_OtherCollider = otherCollider;
            m_OtherRigidbody = otherRigidbody;
            m_Contacts = contacts;
        }

        public Collider2D collider => m_Collider;
        public Collider2D otherCollider => m_OtherCollider;
        public Rigidbody2D rigidbody => m_Rigidbody;
        public Rigidbody2D otherRigidbody => m_OtherRigidbody;

        // The other side's body object when it has a body, else its collider's object.
        public GameObject gameObject => m_Rigidbody is null ? m_Collider?.gameObject : m_Rigidbody.gameObject;
        public Transform transform => gameObject?.transform;
        public ContactPoint2D[] contacts => m_Contacts;
        public int contactCount => m_Contacts.Length;
    }

    // normal points from `collider` (the other side) towards `otherCollider` (the receiver).
    public struct ContactPoint2D
    {
        private Vector2 m_Point;
        private Vector2 m_Normal;
        private Collider2D m_Collider;
        private Collider2D m_OtherCollider;

        internal ContactPoint2D(Vector2 point, Vector2 normal, Collider2D collider, Collider2D otherCollider)
        {
            m_Point = point;
            m_Normal = normal;
            m_Collider = collider;
            m_OtherCollider = otherCollider;
        }

        public Vector2 point => m_Point;
        public Vector2 normal => m_Normal;
        public Collider2D collider => m_Collider;
        public Collider2D otherCollider => m_OtherCollider;
    }

    public struct RaycastHit2D
    {
        private Vector2 m_Point;
        private Vector2 m_Normal;
        private float m_Distance;
        private float m_Fraction;
        private Collider2D m_Collider;

        internal RaycastHit2D(Vector2 point, Vector2 normal, float distance, float fraction, Collider2D collider)
        {
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
            m_Fraction = fraction;
            m_Collider = collider;
        }

        public Vector2 point => m_Point;
        public Vector2 normal => m_Normal;
        public float distance => m_Distance;
        public float fraction => m_Fraction;
        public Collider2D collider => m_Collider;
        public Rigidbody2D rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.m_Collider != null;
    }
}
