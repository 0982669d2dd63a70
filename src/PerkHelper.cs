using UnityEngine;

/// <summary>
/// What happens the moment a perk is equipped. Perks whose effect is ongoing (checked where it applies,
/// through PlayerManager.IsPerkEquipped) do nothing here. Perks are equipped either between stages, on
/// the level-end overlay (the next stage loads a fresh scene, whose effects pool builds the perk pools
/// itself), or mid-stage at a secret-room perk station, where the pools the perk needs are built now.
/// PlayerManager.EquipPerk calls it.
/// </summary>
public static class PerkHelper
{
    public static void DoOneTimePerkEffect(Perk _perk)
    {
        bool betweenStages = BLevelEndOverlay.InLevelEnd;
        BEffectsPool pools = betweenStages ? null : BEffectsPool.Instance;

        switch (_perk)
        {
            case Perk.FirstAid:
                // "Immediately gain a heart back."
                heal(1);
                break;

            case Perk.PawnShop:
                // "Give up your Gear for the remainder of the run to regain full health." The gear is
                // given up by PlayerManager.CanUseGear, which is false while Pawn Shop is equipped; a
                // Shield's standing shield goes with it.
                BPlayerAgent player = PlayerManager.PlayerHandle;
                if (player != null)
                {
                    if (PlayerManager.GearCheckForPawnShop(Gear.Shield))
                    {
                        player.DeactivateShield();
                    }
                    heal(player.MaxHealth);
                }
                break;

            case Perk.InstaCombo:
                // "Instantly fill your combo meter." Mid-stage the meter fills now; between stages the
                // next stage's meter starts full.
                if (!betweenStages && Object.FindObjectOfType<BComboMeter>() != null)
                {
                    BComboMeter.InstaFillCombo();
                }
                else
                {
                    BComboMeter.DoInstaCombo = true;
                }
                break;

            case Perk.ControlledFall:
                // "Fall slower for more control": the reduced gravity applies at once.
                if (Object.FindObjectOfType<BCharacterMove>() != null)
                {
                    BCharacterMove.CheckIfControlledFallPerk();
                }
                break;

            case Perk.Pickpocket:
            case Perk.GoldDigger:
            case Perk.Hack:
                // The coin-drop pool is shared by the three coin perks; it already exists when another
                // of them was equipped earlier.
                if (pools != null && !anyOtherEquipped(_perk, Perk.Pickpocket, Perk.GoldDigger, Perk.Hack))
                {
                    pools.CreateCoinDropPool();
                }
                break;

            case Perk.Collateral:
                if (pools != null)
                {
                    pools.CreateCollateralPool();
                }
                break;

            case Perk.LineOfFire:
                if (pools != null)
                {
                    pools.CreateLineOfFirePool();
                }
                break;

            case Perk.BombPunch:
                if (pools != null)
                {
                    pools.CreateBombPunchPool();
                }
                break;
        }
    }

    /// <summary>
    /// Heals the live player by _amount hearts (up to its maximum) with the heal sound.
    /// </summary>
    private static void heal(int _amount)
    {
        BPlayerAgent player = PlayerManager.PlayerHandle;
        if (player == null || player.IsDead)
        {
            return;
        }

        if (BPartyDashAudio.Instance != null && BPartyDashAudio.Instance.HealSound != null)
        {
            BAudioManager.Instance.CreateAndPlayAudio(BPartyDashAudio.Instance.HealSound, false);
        }

        player.Heal(_amount);
    }

    private static bool anyOtherEquipped(Perk _self, params Perk[] _perks)
    {
        foreach (Perk perk in _perks)
        {
            if (perk != _self && PlayerManager.IsPerkEquipped(perk))
            {
                return true;
            }
        }
        return false;
    }
}
