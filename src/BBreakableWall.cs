using UnityEngine;

/// <summary>
/// A wall tile that breaks when the player touches its trigger while dashing: a brick wall only with
/// the Hammer, a switch door (needsHammer off) with any dash. Its collision edges live in
/// BLevelGenerator.BreakableWallLines, keyed by this component, so the dash sweep stops at it;
/// breaking it removes them, plays the wall-break effect, throws wall shards with Collateral and
/// drops coins with Gold Digger.
/// </summary>
public class BBreakableWall : MonoBehaviour
{
    private const int goldDiggerCoins = 5;

    [SerializeField] private bool needsHammer = true;

    private void OnTriggerEnter2D(Collider2D _other)
    {
        OnTriggerStay2D(_other);
    }

    private void OnTriggerStay2D(Collider2D _other)
    {
        if (!BDashDamage.InDash || _other.GetComponentInParent<BPlayerAgent>() == null || (needsHammer && !PlayerManager.CanUseGear(Gear.Hammer)))
        {
            return;
        }

        if (BLevelGenerator.BreakableWallLines != null)
        {
            BLevelGenerator.BreakableWallLines.Remove(this);
        }

        BEffectsPool.CreateSpineEffect(BEffectsPool.Instance.wallBreakPool, transform.position);
        if (PlayerManager.IsPerkEquipped(Perk.Collateral))
        {
            BEffectsPool.CreateWallShardEffect(transform.position);
        }

        if (PlayerManager.IsPerkEquipped(Perk.GoldDigger))
        {
            BEffectsPool.DropCoinsAtLocation(transform.position, goldDiggerCoins);
        }

        gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
