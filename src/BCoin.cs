using UnityEngine;

/// <summary>
/// A coin. The player touching it collects it once: value is added to PlayerManager.CoinCount
/// (doubled during a dash with Aggressive Funds, and Healthcare may give a heart back) and the coin
/// goes away. A coin within the player's Attract reach (attractRangePerPip for each base and
/// bought Attract pip) moves to the player.
/// It sits in the level or in a secret room.
/// </summary>
public class BCoin : MonoBehaviour
{
    private const float attractRangePerPip = 0.75f;
    private const float attractSpeed = 10f;

    [SerializeField] private uint value = 1;

    private void Update()
    {
        BPlayerAgent player = PlayerManager.PlayerHandle;
        if (player == null || player.IsDead)
        {
            return;
        }

        float range = attractRangePerPip * (PlayerManager.CurrentBaseStat.Attract + PlayerManager.CurrentAcquiredStat.Attract);
        if (Vector2.Distance(transform.position, player.transform.position) < range)
        {
            transform.position = Vector3.MoveTowards(transform.position, player.transform.position, attractSpeed * Time.deltaTime);
        }
    }

    private void OnTriggerEnter2D(Collider2D _other)
    {
        BPlayerAgent player = _other.GetComponentInParent<BPlayerAgent>();
        if (player == null)
        {
            return;
        }

        PlayerManager.CoinCount += BDashDamage.InDash && PlayerManager.IsPerkEquipped(Perk.AggressiveFunds) ? value * 2 : value;
        if (PlayerManager.IsPerkEquipped(Perk.Healthcare) && Random.value < DesignValues.PerkValues.HealthcareHealChance)
        {
            player.Heal(1);
        }

        gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
