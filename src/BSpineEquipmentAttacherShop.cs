// BSpineEquipmentAttacherShop: applies equipment to a character preview in the shop.
using UnityEngine;

/// <summary>
/// Shop version of BSpineEquipmentAttacher for one character's preview figure. While enabled it
/// listens to PlayerManager.HandleEquipmentChange and, on each change, records the equipped hat,
/// gear and this character's outfit as the ones shown. HasEquippedAtLeastOnce stays false until
/// that has happened once; BCharacterSelectUI raises the event for a figure shown for the first
/// time.
/// </summary>
public class BSpineEquipmentAttacherShop : MonoBehaviour
{
    [SerializeField] private Character character;

    public bool HasEquippedAtLeastOnce { get; private set; }
    public Hat AttachedHat { get; private set; }
    public Gear AttachedGear { get; private set; }
    public int AttachedSkin { get; private set; }

    private void OnEnable()
    {
        PlayerManager.HandleEquipmentChange += onEquipmentChange;
    }

    private void OnDisable()
    {
        PlayerManager.HandleEquipmentChange -= onEquipmentChange;
    }

    private void onEquipmentChange()
    {
        AttachedHat = PlayerManager.CurrentEquippedHat();
        AttachedGear = PlayerManager.CurrentEquippedGear();
        AttachedSkin = PlayerManager.CurrentEquippedSkin(character);
        HasEquippedAtLeastOnce = true;
    }
}
