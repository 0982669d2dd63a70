using UnityEngine;

/// <summary>
/// The SlimePile enemy. Besides what every enemy does, it throws a slime blob
/// (BEffectsPool.CreateSlimeProjectile) at its target every throwInterval seconds while the target
/// is on its floor within sightRange.
/// </summary>
public class BSlimePileAgent : BBaseEnemyAgent
{
    [SerializeField] private float throwInterval = 3f;

    private float cooldown;

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        cooldown -= Time.fixedDeltaTime;
        Transform aim = Target;
        if (cooldown <= 0f && stunLeft <= 0f && aim != null && Mathf.Abs(aim.position.y - transform.position.y) < 1f && Mathf.Abs(aim.position.x - transform.position.x) < sightRange)
        {
            cooldown = throwInterval;
            BEffectsPool.CreateSlimeProjectile(transform.position, aim.position);
        }
    }
}
