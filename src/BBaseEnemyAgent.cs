// BBaseEnemyAgent: base class of the enemies (health, damage and knockback).
using UnityEngine;

/// <summary>
/// Base of every enemy; sits next to the enemy's Rigidbody2D. TakeDamage lowers health, pushes the
/// enemy along the knockback and scores for the hit; at 0 health the enemy scores a kill and is
/// destroyed. Subclasses override onDeath for their own effects.
/// </summary>
public class BBaseEnemyAgent : MonoBehaviour
{
    [SerializeField] protected int health = 1;

    protected Rigidbody2D rb;

    public int Health
    {
        get { return health; }
    }

    public bool IsDead
    {
        get { return health <= 0; }
    }

    protected virtual void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    public virtual void TakeDamage(int _damage, Vector2 _knockback)
    {
        if (IsDead || _damage <= 0)
        {
            return;
        }

        health = System.Math.Max(0, health - _damage);

        if (rb != null)
        {
            rb.velocity = _knockback;
        }

        PlayerManager.IncreaseScoreForEnemyDamage();

        if (IsDead)
        {
            PlayerManager.IncreaseScoreForEnemyKill();
            onDeath();
        }
    }

    protected virtual void onDeath()
    {
        Destroy(gameObject);
    }
}
