using System.Collections;
using UnityEngine;

/// <summary>
/// Explosion spawned by BEffectsPool.MakeExplosion where an enemy was defeated with Bomb Punch.
/// EnemyHandle is the enemy the explosion came from. On the frame after it appears it hurts every
/// other enemy within radius, pushing it away, and after lifetime seconds it goes back to the Bomb
/// Punch pool.
/// </summary>
public class BBombExplode : MonoBehaviour
{
    public BBaseEnemyAgent EnemyHandle;

    [SerializeField] private float radius = 2.5f;
    [SerializeField] private float lifetime = 0.5f;

    private void OnEnable()
    {
        StartCoroutine(explode());
    }

    private IEnumerator explode()
    {
        yield return null;

        foreach (BBaseEnemyAgent enemy in FindObjectsOfType<BBaseEnemyAgent>())
        {
            Vector3 away = enemy.transform.position - transform.position;
            if (enemy != EnemyHandle && away.magnitude <= radius)
            {
                enemy.TakeDamage(1, new Vector2(Mathf.Sign(away.x) * 6f, 4f));
            }
        }

        yield return new WaitForSeconds(lifetime);
        BEffectsPool.Instance.bombExplodePool.Release(gameObject);
    }
}
