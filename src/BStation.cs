// BStation: the ad station prop of the secret_Station room (earn, heal or perk).
using UnityEngine;

/// <summary>
/// Station in a secret room. All three room kinds share one prefab; SecretRoomManager calls
/// SetType after spawning it to say which reward the station gives.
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

    public StationType Type
    {
        get { return type; }
    }

    public void SetType(StationType _type)
    {
        type = _type;
    }
}
