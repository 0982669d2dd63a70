using UnityEngine;

/// <summary>
/// The pooled knockback box of the Line of Fire perk. Launch puts one on an enemy being knocked back;
/// it follows the enemy, hurts the other enemies it touches, and goes back to its pool when the
/// knockback ends. A turret touched by a collider that carries this component breaks
/// (BTurretHazard.OnTriggerEnter2D).
/// </summary>
public class BLineOfFireBox : MonoBehaviour
{
    private ObjectPool handle;
    private BBaseEnemyAgent owner;
    private float timeLeft;

    public static void Launch(BBaseEnemyAgent _owner, float _time)
    {
        ObjectPool pool = BEffectsPool.Instance.lineOfFirePool;
        BLineOfFireBox box = pool.Acquire().GetComponent<BLineOfFireBox>();
        box.handle = pool;
        box.owner = _owner;
        box.timeLeft = _time;
        box.transform.position = _owner.transform.position;
    }

    private void Update()
    {
        timeLeft -= Time.deltaTime;
        if (owner != null)
        {
            transform.position = owner.transform.position;
        }

        if (timeLeft <= 0f)
        {
            handle.Release(gameObject);
        }
    }

    private void OnTriggerEnter2D(Collider2D _other)
    {
        BBaseEnemyAgent enemy = _other.GetComponentInParent<BBaseEnemyAgent>();
        if (enemy != null && enemy != owner && owner != null)
        {
            enemy.TakeDamage(1, new Vector2(Mathf.Sign(enemy.transform.position.x - owner.transform.position.x) * 6f, 3f));
        }
    }
}
