// BBombExplode: the Bomb Punch perk's pooled explosion effect.
using UnityEngine;

/// <summary>
/// Explosion spawned by BEffectsPool.MakeExplosion where an enemy was defeated with Bomb Punch.
/// EnemyHandle is the enemy the explosion came from.
/// </summary>
public class BBombExplode : MonoBehaviour
{
    public BBaseEnemyAgent EnemyHandle;
}
