using UnityEngine;

/// <summary>
/// Station in a secret room. All three room kinds share one prefab; SecretRoomManager calls
/// SetType after spawning it to say which reward the station gives. The first touch of the player
/// plays the station's ad (AdManager.PlayAdForType), whose reward AdManager grants: a heart, a
/// gift or a perk choice.
/// The prefab is secret_Station.
/// </summary>
public class BStation : MonoBehaviour
{
    public enum StationType
    {
        Earn,
        Heal,
        Perk
    }

    [SerializeField] private StationType type;

    private bool used;

    public StationType Type
    {
        get { return type; }
    }

    public void SetType(StationType _type)
    {
        type = _type;
    }

    private void OnTriggerEnter2D(Collider2D _other)
    {
        if (used || _other.GetComponentInParent<BPlayerAgent>() == null)
        {
            return;
        }

        used = true;
        AdManager.PlayAdForType(type == StationType.Heal ? AdManager.CFAdType.HealStation : type == StationType.Earn ? AdManager.CFAdType.EarnStation : AdManager.CFAdType.PerkStation);
    }
}
