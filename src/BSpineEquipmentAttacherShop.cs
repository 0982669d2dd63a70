using UnityEngine;

/// <summary>
/// Sits on one character's preview figure in the shop. While enabled it listens to
/// PlayerManager.HandleEquipmentChange and on each change takes this character's equipped outfit and
/// the equipped hat as the ones shown. HasEquippedAtLeastOnce stays false until that has happened
/// once; BCharacterSelectUI raises the event for a figure shown for the first time.
/// </summary>
public class BSpineEquipmentAttacherShop : MonoBehaviour
{
    [SerializeField] private Character character;

    public bool HasEquippedAtLeastOnce { get; private set; }
    public Hat AttachedHat { get; private set; }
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
        AttachedSkin = PlayerManager.CurrentEquippedSkin(character);
        HasEquippedAtLeastOnce = true;
    }
}
