// BSlimeProjectile: pooled slime / turret projectile that hurts the player and goes back to its pool.
using UnityEngine;

/// <summary>
/// A pooled enemy projectile (slime blobs and turret shots). BEffectsPool sets handle (the pool),
/// launches it through rb and sets Damage. Touching the player deals Damage, pushing the player
/// along the shot's direction; the projectile goes back to its pool when it hits the player or
/// anything solid, or after lifetime seconds.
/// </summary>
public class BSlimeProjectile : MonoBehaviour
{
    public ObjectPool handle;
    public Rigidbody2D rb;
    public int Damage = 1;

    [SerializeField] private float lifetime = 3f;
    private float timeLeft;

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
        if (hitPlayer(_other))
        {
            release();
        }
    }

    private void OnCollisionEnter2D(Collision2D _collision)
    {
        hitPlayer(_collision.gameObject.transform);
        release();
    }

    private bool hitPlayer(Component _other)
    {
        BPlayerAgent player = _other.GetComponentInParent<BPlayerAgent>();
        if (player == null)
        {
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
