using System.Linq;
using UnityEngine;

/// <summary>
/// The gear in a gear secret room. Touching it unlocks a gear the player does not own yet
/// (PlayerManager.UnlockGear, saved) and shows it with BGearAcquiredOverlay.LaunchDialog, which
/// pauses the game until Equip Now or Close; the player stays frozen until then.
/// The gear secret room is secret_Gear.
/// </summary>
public class BGearPickup : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D _other)
    {
        if (_other.GetComponentInParent<BPlayerAgent>() == null)
        {
            return;
        }

        gameObject.SetActive(false);
        Gear gear = Utilities.GetValues<Gear>().Where(g => !PlayerManager.IsGearUnlocked(g)).ToArray().RandomElement();
        PlayerManager.UnlockGear(gear);
        SaveLoadManager.Save();
        BCharacterMove.FreezeCharacterMove(true, true);
        BGearAcquiredOverlay.LaunchDialog(gear);
    }
}
