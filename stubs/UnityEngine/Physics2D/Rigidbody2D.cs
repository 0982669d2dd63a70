// Stand-in for UnityEngine.Rigidbody2D, RigidbodyType2D and RigidbodyConstraints2D (moved by Physics2D.Step).
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2,
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezePosition = 3,
        FreezeAll = 7,
    }

    public class Rigidbody2D : Component
    {
        [SerializeField] private Vector2 m_Velocity;
        [SerializeField] private float m_GravityScale = 1f;
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        [SerializeField] private RigidbodyConstraints2D m_Constraints;

        // Forces added since the last physics step.
        [NonSerialized] internal Vector2 pendingForce;

        public Vector2 velocity
        {
            get => m_Velocity;
            set => m_Velocity = m_BodyType == RigidbodyType2D.Static ? Vector2.zero : Constrain(value);
        }

        public Vector2 position
        {
            // The getter reads the Transform and the setter moves the Transform at once. Unity's
            // Rigidbody2D.position reads and moves the physics body, and the Transform follows
            // only after the next physics step.
            get => transform.position;
            set
            {
                Vector3 p = transform.position;
                transform.position = new Vector3(value.x, value.y, p.z);
            }
        }

        public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }

        public float mass { get => m_Mass; set => m_Mass = value; }

        public RigidbodyType2D bodyType
        {
            get => m_BodyType;
            set
            {
                m_BodyType = value;
                if (value == RigidbodyType2D.Static)
                {
                    m_Velocity = Vector2.zero;
                    pendingForce = Vector2.zero;
                }
            }
        }

        public bool isKinematic
        {
            get => m_BodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        public RigidbodyConstraints2D constraints
        {
            get => m_Constraints;
            set
            {
                m_Constraints = value;
                m_Velocity = Constrain(m_Velocity);
            }
        }

        public void AddForce(Vector2 force)
        {
            if (m_BodyType == RigidbodyType2D.Dynamic)
            {
                pendingForce += force;
            }
        }

        internal bool FrozenX => (m_Constraints & RigidbodyConstraints2D.FreezePositionX) != 0;
        internal bool FrozenY => (m_Constraints & RigidbodyConstraints2D.FreezePositionY) != 0;

        internal Vector2 Constrain(Vector2 v)
        {
            return new Vector2(FrozenX ? 0f : v.x, FrozenY ? 0f : v.y);
        }
    }
}
