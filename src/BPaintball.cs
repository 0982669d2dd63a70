using UnityEngine;

/// <summary>
/// A pooled projectile (paintballs and the thrown shards). BEffectsPool sets handle (the pool) and
/// launches it through rb. It passes the player; it hurts an enemy it hits, and goes back to its
/// pool when it hits something solid or after lifetime seconds.
/// </summary>
public class BPaintball : MonoBehaviour
{
    public ObjectPool handle;
    public Rigidbody2D rb;

    private const float knockback = 4f;

    [SerializeField] private float lifetime = 1f;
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

    private void OnCollisionEnter2D(Collision2D _collision)
    {
        if (_collision.gameObject.GetComponentInParent<BPlayerAgent>() != null)
        {
            return;
        }

        BBaseEnemyAgent enemy = _collision.gameObject.GetComponent<BBaseEnemyAgent>();
        if (enemy != null)
        {
            enemy.TakeDamage(1, rb.velocity.normalized * knockback);
        }

        release();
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
