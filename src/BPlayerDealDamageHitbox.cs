// BPlayerDealDamageHitbox: the player's dash hitbox (a child of the player).
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Hitbox the player deals damage with while dashing. BCharacterMove hands it the running dash
/// tween (with the Tipper perk) so damage can scale with the dash's progress, and clears it after
/// the cooldown.
/// </summary>
public class BPlayerDealDamageHitbox : MonoBehaviour
{
    public Tween DashTween { get; set; }
}
