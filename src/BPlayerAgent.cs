using UnityEngine;

/// <summary>
/// Health and damage of the player, on the player root next to BCharacterMove. In Awake it becomes
/// PlayerManager.PlayerHandle and sets the run's base and acquired stats for the active character.
/// Max health is the character's base health pips plus the bought ones; health carries over
/// between stages through PlayerManager.PlayerHealthProxy. Every change of health is reported
/// through HandlePlayerHealthChange. Taking damage stops the game for a moment (hit-stop) and gives
/// a short invulnerability (longer with Regroup); Lifeblood heals a heart every HealthRegenTime
/// seconds of the run. The last heart is saved once per run by Halo, or turned into Final
/// Burn's combo. Death offers the revive ad when AdManager's counters allow, else opens the results.
/// It also holds the Shield gear's shield.
/// </summary>
public class BPlayerAgent : MonoBehaviour
{
    public delegate void OnHealthChange(int _health, int _max);

    /// <summary>
    /// Seconds of invulnerability after taking damage or after a timed call.
    /// </summary>
    private const float damageInvulnerableTime = 1f;
    private const float timedInvulnerableTime = 1f;
    private const float knockbackForce = 7f;
    private const float knockbackTime = 0.25f;
    private const float instantKillLaunchSpeed = 10f;
    private const float hitStopTime = 0.1f;
    private const float haloInvulnerableTime = 3f;
    private const int haloHearts = 2;

    public static OnHealthChange HandlePlayerHealthChange;
    public static bool InFinalBurn;
    public static bool DoneHaloOnce;
    public static bool DoneFinalBurnOnce;

    private Rigidbody2D rb;
    private bool invulnerableUntilStopped;
    private float invulnerableTimeLeft;
    private float knockbackTimeLeft;
    private bool hasShield;
    private static float regenTimeLeft;

    public int Health { get; private set; }
    public int MaxHealth { get; private set; }
    public bool IsDead { get; private set; }

    public bool InKnockback
    {
        get { return knockbackTimeLeft > 0f; }
    }

    public bool IsInvulnerable
    {
        get { return invulnerableUntilStopped || invulnerableTimeLeft > 0f; }
    }

    /// <summary>
    /// Bonus added to the run speeds: half a unit per speed pip (base and bought) above two.
    /// BCharacterMove reads it once in its Awake, after this component's Awake set the stats.
    /// </summary>
    public float Speed
    {
        get { return 0.5f * (PlayerManager.CurrentBaseStat.Speed + PlayerManager.CurrentAcquiredStat.Speed - 2); }
    }

    /// <summary>
    /// Size of the player's body collider (used for knockbacks that must not go through walls).
    /// </summary>
    public Vector2 ColliderSize
    {
        get
        {
            Collider2D body = GetComponentInChildren<PolygonCollider2D>();
            if (body == null)
            {
                body = GetComponentInChildren<Collider2D>();
            }

            return body != null ? (Vector2)body.bounds.size : Vector2.one;
        }
    }

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();

        Character character = PlayerManager.ActiveCharacter;
        PlayerManager.PlayerHandle = this;
        PlayerManager.CurrentBaseStat = baseStatsFor(character);
        PlayerManager.CurrentAcquiredStat = PlayerManager.Instance[character];

        MaxHealth = System.Math.Max(1, PlayerManager.CurrentBaseStat[StatType.Health] + PlayerManager.CurrentAcquiredStat[StatType.Health]);
        // A proxy of -1 means a fresh run; otherwise the health left at the end of the last stage.
        int carried = PlayerManager.PlayerHealthProxy;
        if (carried <= 0)
        {
            regenTimeLeft = DesignValues.PerkValues.HealthRegenTime;
        }

        setHealth(carried > 0 ? System.Math.Min(carried, MaxHealth) : MaxHealth);

        if (PlayerManager.CanUseGear(Gear.Shield))
        {
            InitShield();
        }
    }

    private void Start()
    {
        BCharacterMove.CheckIfControlledFallPerk();
    }

    private void Update()
    {
        if (invulnerableTimeLeft > 0f)
        {
            invulnerableTimeLeft -= Time.deltaTime;
        }

        if (knockbackTimeLeft > 0f)
        {
            knockbackTimeLeft -= Time.deltaTime;
        }

        if (PlayerManager.IsPerkEquipped(Perk.HealthRegen) && !IsDead)
        {
            regenTimeLeft -= Time.deltaTime;
            if (regenTimeLeft <= 0f)
            {
                regenTimeLeft += DesignValues.PerkValues.HealthRegenTime;
                Heal(1);
            }
        }
    }

    private void OnDestroy()
    {
        if (PlayerManager.PlayerHandle == this)
        {
            PlayerManager.PlayerHandle = null;
        }
    }

    /// <summary>
    /// Loses _damage hearts and is pushed along _knockback, unless dead or invulnerable. A shield
    /// takes the hit instead. Reaching 0 hearts kills the player.
    /// </summary>
    public void TakeDamage(int _damage, Vector2 _knockback)
    {
        if (IsDead || IsInvulnerable || _damage <= 0)
        {
            return;
        }

        if (hasShield)
        {
            DeactivateShield();
            MakePlayerInvulnerableTimed(true);
            return;
        }

        setHealth(Health - _damage);
        BGameplaySleep.Instance.Sleep(hitStopTime);

        if (GetComponent<BCharacterMove>() != null)
        {
            BCharacterMove.InterruptReboundOnDamage();
        }

        applyKnockback(_knockback);
        if (Health > 0)
        {
            MakePlayerInvulnerableTimed(true);
        }
        else if (PlayerManager.IsPerkEquipped(Perk.Halo) && !DoneHaloOnce)
        {
            DoneHaloOnce = true;
            setHealth(haloHearts);
            invulnerableTimeLeft = haloInvulnerableTime;
        }
        else if (PlayerManager.IsPerkEquipped(Perk.FinalBurn) && !DoneFinalBurnOnce)
        {
            // Invulnerable in combo mode until the meter drains; BComboMeter then kills the player.
            DoneFinalBurnOnce = true;
            InFinalBurn = true;
            MakePlayerInvulnerable();
            BComboMeter.InstaFillCombo();
        }
        else
        {
            die();
        }
    }

    /// <summary>
    /// Gains _amount hearts, up to MaxHealth. Does nothing while dead.
    /// </summary>
    public void Heal(int _amount)
    {
        if (IsDead || _amount <= 0)
        {
            return;
        }

        setHealth(System.Math.Min(MaxHealth, Health + _amount));
    }

    /// <summary>
    /// Brings a dead player back with full health and a short invulnerability.
    /// </summary>
    public void Revive()
    {
        if (!IsDead)
        {
            return;
        }

        IsDead = false;
        setHealth(MaxHealth);
        BCharacterMove.OnRevive();
        MakePlayerInvulnerableTimed(true);
    }

    /// <summary>
    /// Kills the player whatever the health or invulnerability, launching it along _direction.
    /// </summary>
    public void DoInstantKill(Vector2 _direction)
    {
        if (IsDead)
        {
            return;
        }

        if (rb != null)
        {
            rb.velocity = _direction * instantKillLaunchSpeed;
        }

        setHealth(0);
        die();
    }

    /// <summary>
    /// Invulnerable until StopInvulnerable (combo mode).
    /// </summary>
    public void MakePlayerInvulnerable()
    {
        invulnerableUntilStopped = true;
    }

    /// <summary>
    /// Invulnerable for a short time. _afterDamage picks the after-damage length; the secret-room
    /// exit passes false.
    /// </summary>
    public void MakePlayerInvulnerableTimed(bool _afterDamage)
    {
        float time = !_afterDamage ? timedInvulnerableTime
            : PlayerManager.IsPerkEquipped(Perk.Regroup) ? DesignValues.PerkValues.RegroupInvulnerableTime : damageInvulnerableTime;
        invulnerableTimeLeft = Mathf.Max(invulnerableTimeLeft, time);
    }

    /// <summary>
    /// Ends both kinds of invulnerability.
    /// </summary>
    public void StopInvulnerable()
    {
        invulnerableUntilStopped = false;
        invulnerableTimeLeft = 0f;
    }

    /// <summary>
    /// Gives the Shield gear's shield, which takes the next hit.
    /// </summary>
    public void InitShield()
    {
        hasShield = true;
    }

    public void DeactivateShield()
    {
        hasShield = false;
    }

    /// <summary>
    /// What happens once the player has died: at most once a run, when the deaths counted down by
    /// AdManager reach an opportunity, the revive ad is offered; otherwise the results open.
    /// </summary>
    protected virtual void onDeath()
    {
        if (AdManager.HasSeenReviveThisRound || AdManager.DecrementRoundsSinceLastReviveOpportunity() > 0
            || !BGenericConfirmOverlay.SpawnConfirm("Revive?", "Watch an ad to come back with full hearts?", "Revive",
                () => AdManager.PlayAdForType(AdManager.CFAdType.Revive), BResultsOverlay.InitResults))
        {
            BResultsOverlay.InitResults();
            return;
        }

        AdManager.HasSeenReviveThisRound = true;
        AdManager.Instance.HasSeenReviveOnce = true;
    }

    private void die()
    {
        IsDead = true;
        InFinalBurn = false;
        StopInvulnerable();
        knockbackTimeLeft = 0f;
        onDeath();
    }

    private void applyKnockback(Vector2 _knockback)
    {
        if (rb == null || (Mathf.Approximately(_knockback.x, 0f) && Mathf.Approximately(_knockback.y, 0f)))
        {
            return;
        }

        knockbackTimeLeft = knockbackTime;
        Utilities.DoSafeKnockback(rb, ColliderSize, _knockback, knockbackForce, knockbackTime, null, null);
    }

    private void setHealth(int _health)
    {
        Health = System.Math.Max(0, _health);
        PlayerManager.PlayerHealthProxy = Health;

        if (HandlePlayerHealthChange != null)
        {
            HandlePlayerHealthChange(Health, MaxHealth);
        }
    }

    private static BaseStats baseStatsFor(Character _character)
    {
        switch (_character)
        {
            case Character.IceBear:
                return DesignValues.Ice.Stats;
            case Character.Panda:
                return DesignValues.Panda.Stats;
            case Character.Gumball:
                return DesignValues.Gumball.Stats;
            case Character.Darwin:
                return DesignValues.Darwin.Stats;
            case Character.Anais:
                return DesignValues.Anais.Stats;
            case Character.Penny:
                return DesignValues.Penny.Stats;
            case Character.FourArms:
                return DesignValues.FourArms.Stats;
            case Character.Heatblast:
                return DesignValues.Heatblast.Stats;
            case Character.XLR8:
                return DesignValues.XLR8.Stats;
            case Character.ShockRock:
                return DesignValues.ShockRock.Stats;
            default:
                return DesignValues.Grizz.Stats;
        }
    }
}
