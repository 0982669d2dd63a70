// BCoin: a coin in the level or a secret room.
using UnityEngine;

/// <summary>
/// A coin. The player touching it collects it once: value is added to PlayerManager.CoinCount and
/// the coin goes away.
/// </summary>
public class BCoin : MonoBehaviour
{
    [SerializeField] private uint value = 1;

    private void OnTriggerEnter2D(Collider2D _other)
    {
        if (_other.GetComponentInParent<BPlayerAgent>() == null)
        {
            return;
        }

        PlayerManager.CoinCount += value;
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
