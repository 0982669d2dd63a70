using UnityEngine;

/// <summary>
/// Ground and wall contact of the player, found by casting thin boxes from the middle of the
/// player's body collider down, left and right to just past its edges. The player's own rigidbody
/// and the layers of enemies, the decoy and projectiles are ignored, so anything else (tiles,
/// walls, spikes) counts as environment. The casts do not depend on contacts, so the state holds
/// while the dash switches the body to static or kinematic.
/// </summary>
public class BGroundedState : MonoBehaviour
{
    /// <summary>
    /// How far past the collider's edge a surface still counts as touching.
    /// </summary>
    private const float skin = 0.05f;

    private static readonly string[] ignoredLayers = { "Enemy", "PlayerDecoy", "EnemyProjectile", "PlayerProjectile", "OnlyHitPlayer" };

    private readonly RaycastHit2D[] hits = new RaycastHit2D[16];
    private Rigidbody2D rb;
    private Collider2D body;
    private int mask;

    public bool IsGround
    {
        get { return castFromCenter(Vector2.down); }
    }

    /// <summary>
    /// -1 when a wall touches the left side, +1 the right side, 0 for none (or both).
    /// </summary>
    public int WallDirection
    {
        get
        {
            bool left = castFromCenter(Vector2.left);
            bool right = castFromCenter(Vector2.right);

            if (left == right)
            {
                return 0;
            }

            return left ? -1 : 1;
        }
    }

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        body = GetComponentInChildren<PolygonCollider2D>();
        if (body == null)
        {
            body = GetComponentInChildren<Collider2D>();
        }

        mask = ~0;
        foreach (string layerName in ignoredLayers)
        {
            int layer = LayerMask.NameToLayer(layerName);
            if (layer >= 0)
            {
                mask &= ~(1 << layer);
            }
        }
    }

    private bool castFromCenter(Vector2 _direction)
    {
        if (body == null)
        {
            return false;
        }

        Bounds bounds = body.bounds;
        Vector3 size = bounds.size;
        Vector3 center = (bounds.min + bounds.max) * 0.5f;

        bool vertical = Mathf.Approximately(_direction.x, 0f);
        // A flat box for the floor and a tall one for walls, each a little smaller than the body
        // so a wall does not count as floor and the floor does not count as a wall.
        Vector2 boxSize = vertical
            ? new Vector2(size.x * 0.9f, skin)
            : new Vector2(skin, size.y * 0.8f);
        float distance = (vertical ? size.y : size.x) * 0.5f + skin;

        int count = Physics2D.BoxCastNonAlloc(center, boxSize, 0f, _direction, hits, distance, mask);
        for (int i = 0; i < count; i++)
        {
            Rigidbody2D other = hits[i].rigidbody;
            if (rb != null && other == rb)
            {
                continue;
            }

            return true;
        }

        return false;
    }
}
