using UnityEngine;

/// <summary>
/// Base of every enemy; sits on layer "Enemy" next to the enemy's Rigidbody2D and collider. It
/// walks at moveSpeed toward its target (PlayerManager.DecoyHandle while there is one, else the
/// player) when the target is on its floor within sightRange, once it has seen it: the target has
/// stayed there for reactionTime (from then on it has seen the player; until then it stands), and
/// hurts the player it touches, except during the player's dash or the rebound after it, or while
/// the player falls with Fall With Style. A dash over its head with Stun Dash freezes it for a
/// while. TakeDamage lowers health and pushes the enemy along the knockback (further, with a Line
/// of Fire box that hits other enemies, with that perk); at 0 health the enemy dies: a poof, the
/// Bomb Punch explosion, Pickpocket coins and a Fangs heart with those perks, then it is destroyed.
/// The dash hitbox does the scoring. There is one enemy prefab per EnemyType.
/// </summary>
public class BBaseEnemyAgent : MonoBehaviour
{
    private const float knockbackTime = 0.3f;
    private const float reactionTime = 0.5f;

    [SerializeField] protected int health = 1;
    [SerializeField] private float moveSpeed;
    [SerializeField] protected float sightRange = 6f;
    [SerializeField] private int contactDamage = 1;

    protected Rigidbody2D rb;
    private float knockbackLeft;
    private float inSightFor;
    protected float stunLeft;

    public bool HasSeenPlayer { get; private set; }

    public int Health
    {
        get { return health; }
    }

    public bool IsDead
    {
        get { return health <= 0; }
    }

    /// <summary>
    /// The decoy while one is out, else the player (null when there is neither).
    /// </summary>
    protected Transform Target
    {
        get
        {
            GameObject decoy = PlayerManager.DecoyHandle;
            if (decoy != null && decoy.activeInHierarchy)
            {
                return decoy.transform;
            }

            return PlayerManager.PlayerHandle != null ? PlayerManager.PlayerHandle.transform : null;
        }
    }

    protected virtual void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    protected virtual void FixedUpdate()
    {
        if (knockbackLeft > 0f)
        {
            knockbackLeft -= Time.fixedDeltaTime;
            return;
        }

        BPlayerAgent player = PlayerManager.PlayerHandle;
        if (BDashDamage.InDash && player != null && PlayerManager.IsPerkEquipped(Perk.Feint) && isOverHead(player.transform.position))
        {
            stunLeft = DesignValues.PerkValues.StunDashTime;
        }

        if (stunLeft > 0f)
        {
            stunLeft -= Time.fixedDeltaTime;
            rb.velocity = new Vector2(0f, rb.velocity.y);
            return;
        }

        Transform aim = Target;
        float dx = aim != null ? aim.position.x - transform.position.x : 0f;
        bool inSight = aim != null && Mathf.Abs(aim.position.y - transform.position.y) < 1f && Mathf.Abs(dx) < sightRange;
        inSightFor = inSight ? inSightFor + Time.fixedDeltaTime : 0f;
        HasSeenPlayer |= inSightFor >= reactionTime;
        bool chase = inSight && HasSeenPlayer && Mathf.Abs(dx) > 0.1f;
        rb.velocity = new Vector2(chase ? Mathf.Sign(dx) * moveSpeed : 0f, rb.velocity.y);
    }

    /// <summary>
    /// Whether _point is above the enemy's width, at most two blocks over its top.
    /// </summary>
    private bool isOverHead(Vector3 _point)
    {
        Bounds body = GetComponent<Collider2D>().bounds;
        return Mathf.Abs(_point.x - body.center.x) < body.extents.x && _point.y >= body.max.y && _point.y < body.max.y + 2f * BLevelGenerator.WorldSpacePerBlock;
    }

    private void OnCollisionEnter2D(Collision2D _collision)
    {
        OnCollisionStay2D(_collision);
    }

    private void OnCollisionStay2D(Collision2D _collision)
    {
        BPlayerAgent player = _collision.gameObject.GetComponentInParent<BPlayerAgent>();
        if (player == null || IsDead || BDashDamage.InDash || BCharacterMove.InRebound || (BCharacterMove.IsFalling && PlayerManager.IsPerkEquipped(Perk.FallWithStyle)))
        {
            return;
        }

        player.TakeDamage(contactDamage, new Vector2(Mathf.Sign(player.transform.position.x - transform.position.x), 0.5f));
    }

    public virtual void TakeDamage(int _damage, Vector2 _knockback)
    {
        if (IsDead || _damage <= 0)
        {
            return;
        }

        health = System.Math.Max(0, health - _damage);

        bool lineOfFire = PlayerManager.IsPerkEquipped(Perk.LineOfFire);
        rb.velocity = lineOfFire ? _knockback * 1.5f : _knockback;
        knockbackLeft = knockbackTime;
        if (lineOfFire)
        {
            BLineOfFireBox.Launch(this, knockbackTime);
        }

        if (IsDead)
        {
            onDeath();
        }
    }

    protected virtual void onDeath()
    {
        BEffectsPool.CreateSpineEffect(BEffectsPool.Instance.poofPool, transform.position);
        if (PlayerManager.IsPerkEquipped(Perk.BombPunch))
        {
            BEffectsPool.MakeExplosion(this);
        }

        if (PlayerManager.IsPerkEquipped(Perk.Pickpocket) && Random.value < 0.3f)
        {
            BEffectsPool.DropCoinsAtLocation(transform.position, 1);
        }

        if (PlayerManager.IsPerkEquipped(Perk.Fangs) && PlayerManager.PlayerHandle != null && Random.value < DesignValues.PerkValues.FangsHealChance)
        {
            PlayerManager.PlayerHandle.Heal(1);
        }

        Destroy(gameObject);
    }
}
