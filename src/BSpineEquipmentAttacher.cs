using UnityEngine;

/// <summary>
/// Sits in the player's children. UpdateAttachment reads the active character's equipped hat, gear
/// and outfit from PlayerManager and records them as the ones shown; it runs at Start and again
/// when gear is equipped mid-level. Swapping the Spine attachments themselves is not done yet.
/// </summary>
public class BSpineEquipmentAttacher : MonoBehaviour
{
    public Hat AttachedHat { get; private set; }
    public Gear AttachedGear { get; private set; }
    public int AttachedSkin { get; private set; }

    private void Start()
    {
        UpdateAttachment();
    }

    public void UpdateAttachment()
    {
        AttachedHat = PlayerManager.CurrentEquippedHat();
        AttachedGear = PlayerManager.CurrentEquippedGear();
        AttachedSkin = PlayerManager.CurrentEquippedSkin(PlayerManager.ActiveCharacter);
    }
}
