using UnityEngine;

/// <summary>
/// A pooled enemy projectile (slime blobs and turret shots). BEffectsPool sets handle (the pool),
/// launches it through rb and sets Damage. Touching the player deals Damage, pushing the player
/// along the shot's direction; the projectile goes back to its pool when it hits the player or
/// anything solid, or after lifetime seconds. A player dashing into it with Return Fire sends it
/// back as the player's own shot: it then hurts the enemy it meets, and breaks a turret as any
/// player projectile does.
/// </summary>
public class BSlimeProjectile : MonoBehaviour
{
    public ObjectPool handle;
    public Rigidbody2D rb;
    public int Damage = 1;

    [SerializeField] private float lifetime = 3f;
    private float timeLeft;
    private bool returned;

    private void Awake()
    {
        if (rb == null)
        {
            rb = GetComponent<Rigidbody2D>();
        }
    }

    private void OnEnable()
    {
        timeLeft = lifetime;
        returned = false;
    }

    private void Update()
    {
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0f)
        {
            release();
        }
    }

    /// <summary>
    /// Triggers only count when they belong to the player, so a shot is not lost to the trigger of
    /// the turret that fired it.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D _other)
    {
        if (hit(_other))
        {
            release();
        }
    }

    private void OnCollisionEnter2D(Collision2D _collision)
    {
        if (hit(_collision.gameObject.transform) || _collision.gameObject.GetComponentInParent<BPlayerAgent>() == null)
        {
            release();
        }
    }

    /// <summary>
    /// Deals the shot's damage to the player, or once returned to an enemy. Returns whether it hit.
    /// </summary>
    private bool hit(Component _other)
    {
        if (returned)
        {
            BBaseEnemyAgent enemy = _other.GetComponentInParent<BBaseEnemyAgent>();
            if (enemy != null)
            {
                enemy.TakeDamage(Damage, rb.velocity.normalized);
            }

            return enemy != null;
        }

        BPlayerAgent player = _other.GetComponentInParent<BPlayerAgent>();
        if (player == null)
        {
            return false;
        }

        if (BDashDamage.InDash && PlayerManager.IsPerkEquipped(Perk.ReturnFire))
        {
            returned = true;
            rb.velocity = -rb.velocity;
            gameObject.layer = LayerMask.NameToLayer("PlayerProjectile");
            return false;
        }

        float side = rb != null && rb.velocity.x < 0f ? -1f : 1f;
        player.TakeDamage(Damage, new Vector2(side, 0.5f));
        return true;
    }

    private void release()
    {
        if (handle != null)
        {
            handle.Release(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
