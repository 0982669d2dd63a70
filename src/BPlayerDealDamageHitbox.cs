using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Hitbox the player deals damage with while dashing (a trigger in the player's children). Each
/// enemy it touches during a dash is hit once: it takes the player's strength (plus one with the
/// Hammer; Sneak Attack on an enemy that has not seen the player, and Quick Reflexes' reflex mode,
/// each add their share, at least one point) as damage and a knockback along the facing, the hit
/// and a kill score, the first hit of a dash (every hit with Multi-Hit) fills the combo meter (a
/// reflex-mode kill twice over; a dash started out of a rebound only with Rebounder), and
/// BCharacterMove is told to stop the dash (onDashHitEnemy). Touching solid level geometry tells it
/// onDashHitWall. BCharacterMove hands it the running dash tween (with the Tipper perk) so damage
/// grows with the dash's progress past its first quarter, and clears it after the cooldown.
/// </summary>
public class BPlayerDealDamageHitbox : MonoBehaviour
{
    private static readonly Vector2 knockback = new Vector2(8f, 4f);

    private readonly List<BBaseEnemyAgent> hitThisDash = new List<BBaseEnemyAgent>();

    public Tween DashTween { get; set; }

    private bool dashFromRebound;

    /// <summary>
    /// Notes, until a dash starts, whether the player is rebounding; the dash then kills the rebound.
    /// </summary>
    private void Update()
    {
        if (!BDashDamage.InDash)
        {
            dashFromRebound = BCharacterMove.InRebound;
        }
    }

    /// <summary>
    /// Broadcast by BCharacterMove when a dash starts.
    /// </summary>
    private void onDashStarted()
    {
        hitThisDash.Clear();
    }

    private void OnTriggerEnter2D(Collider2D _other)
    {
        hit(_other);
    }

    private void OnTriggerStay2D(Collider2D _other)
    {
        hit(_other);
    }

    private void hit(Collider2D _other)
    {
        if (!BDashDamage.InDash)
        {
            return;
        }

        BBaseEnemyAgent enemy = _other.GetComponentInParent<BBaseEnemyAgent>();
        if (enemy == null)
        {
            if (!_other.isTrigger && _other.attachedRigidbody == null)
            {
                SendMessageUpwards("onDashHitWall");
            }
            return;
        }

        if (enemy.IsDead || hitThisDash.Contains(enemy))
        {
            return;
        }

        hitThisDash.Add(enemy);
        float facing = Mathf.Sign(transform.lossyScale.x);
        enemy.TakeDamage(damage(enemy), new Vector2(knockback.x * facing, knockback.y));
        PlayerManager.IncreaseScoreForEnemyDamage();
        if (enemy.IsDead)
        {
            PlayerManager.IncreaseScoreForEnemyKill();
        }

        if ((hitThisDash.Count == 1 || PlayerManager.IsPerkEquipped(Perk.MultiHit)) && (!dashFromRebound || PlayerManager.IsPerkEquipped(Perk.Rebounder)))
        {
            BComboMeter.IncrementComboMeter(BCharacterMove.InReflexMode && enemy.IsDead ? 2f : 1f);
        }

        BEffectsPool.CreateRandomHitSpineEffect(_other.bounds.center);
        SendMessageUpwards("onDashHitEnemy");
    }

    private int damage(BBaseEnemyAgent _enemy)
    {
        float strength = PlayerManager.CurrentBaseStat.Strength + PlayerManager.CurrentAcquiredStat.Strength;
        if (PlayerManager.CanUseGear(Gear.Hammer))
        {
            strength++;
        }

        if (DashTween != null)
        {
            strength *= 1f + Mathf.Max(0f, DashTween.ElapsedPercentage() - 0.25f);
        }

        int dealt = Mathf.RoundToInt(strength);
        if (PlayerManager.IsPerkEquipped(Perk.SneakAttack) && !_enemy.HasSeenPlayer)
        {
            dealt = withBonus(dealt, DesignValues.PerkValues.SneakAttackBonus);
        }

        if (BCharacterMove.InReflexMode)
        {
            dealt = withBonus(dealt, DesignValues.PerkValues.QuickReflexesBonus);
        }

        return dealt;
    }

    /// <summary>
    /// _damage raised by the _bonus share, by at least one point.
    /// </summary>
    private static int withBonus(int _damage, float _bonus)
    {
        return _damage + Mathf.Max(1, Mathf.RoundToInt(_damage * _bonus));
    }
}
