/*
 * A Spine-animated turret that keeps replaying its "Attack" animation, fires a projectile on each
 * "BulletStart" event, and breaks when hit by a player projectile, a dash or a line-of-fire box.
 * OnEnable starts a loop that restarts itself every 0.1 s and calls fire whenever canFire is set.
 * fire clears canFire, and cooldownFire sets it again after the attack playback plus 1 s. The
 * sound flags and the shoot-length wait are static and shared by all turrets, so each cooldown
 * cycle plays the windup and shot sounds once across every turret.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using Spine;

public class BTurretHazard : MonoBehaviour
{
    [SerializeField] private Transform spawnLoc;
    [SerializeField] private AudioClip windupSound;
    [SerializeField] private AudioClip shootSound;


    /// <summary>
    /// Cached yield instructions, reused on every pass instead of allocating new ones.
    /// </summary>
    private readonly WaitForSeconds delay = new WaitForSeconds(.1f);
    private static readonly WaitForSeconds cooldownDelay = new WaitForSeconds(1f);

    /// <summary>
    /// Computed by the first turret to fire and reused by all, so every turret assumes the same
    /// Attack length and time scale.
    /// </summary>
    private static WaitForSeconds waitForShootEnd;

    private SkeletonAnimation spineAnim;
    private bool canFire = true;
    private int direction;

    private Renderer rend;

    private int playerProjectileMask;

    /// <summary>
    /// Once any visible turret plays a sound, the others skip it until a cooldown clears the flag.
    /// </summary>
    private static bool playedWindupSound;
    private static bool playedShootSound;

    private void Awake()
    {
        spineAnim = GetComponent<SkeletonAnimation>();
        rend = spineAnim.GetComponent<Renderer>();
    }

    private void Start()
    {

        Vector3 pos = transform.position;

        // Turrets left of the screen's middle get their parent flipped to face the other way, into
        // the level.
        if (pos.x < Camera.main.transform.position.x)
        {
            Vector3 parentScale = transform.parent.localScale;
            parentScale.x = Mathf.Abs(parentScale.x) * -1;
            transform.parent.localScale = parentScale;
        }


        spineAnim.AnimationState.SetAnimation(0, "Idle", true);

        // Sign of the world scale after any flip, 1 or -1, passed to each projectile as its
        // direction; a flipped parent with a positive child scale gives -1.
        direction = (int)Mathf.Sign(transform.lossyScale.x);

        // Holds the layer index, not a bit mask, so it is compared directly with gameObject.layer.
        playerProjectileMask = LayerMask.NameToLayer("PlayerProjectile");
    }

    private void OnEnable()
    {
        // Resets canFire so a re-enabled turret fires on the first pass.
        canFire = true;
        StartCoroutine(checkIfPlayerInRange());
    }

    private void OnTriggerEnter2D(Collider2D _other)
    {
        bool hitByProjectile = playerProjectileMask == _other.gameObject.layer;
        bool hitByDash = BDashDamage.InDash && _other.GetComponentInParent<BPlayerAgent>() != null;
        bool hitByLOF = _other.GetComponent<BLineOfFireBox>() != null;

        if (hitByProjectile || hitByDash || hitByLOF)
        {
            var collider = GetComponent<Collider2D>();

            var size = collider.bounds.size;

            // Two puffs offset from the pivot; bounds of 1 by 1.5 put them at (-0.2, 0.5) and
            // (0.2, 1.0).
            BEffectsPool.CreateSpineEffect(BEffectsPool.Instance.poofPool, transform.position + new Vector3(-(size.x / 5), size.y * .33f));
            BEffectsPool.CreateSpineEffect(BEffectsPool.Instance.poofPool, transform.position + new Vector3(size.x / 5, size.y * .66f));

            BAudioManager.Instance.CreateAndPlayAudio(BPartyDashAudio.Instance.TurretBreakSound);

            // The whole parent is destroyed, since the flip lives on the parent.
            Destroy(transform.parent.gameObject);

            if (PlayerManager.IsPerkEquipped(Perk.Hack))
                BEffectsPool.DropCoinsAtLocation(transform.position, DesignValues.PerkValues.HackCoinDrop.intValue);
        }
    }

    private IEnumerator checkIfPlayerInRange()
    {
        if (canFire)
            fire();

        yield return delay;

        // Each pass starts a new coroutine instead of looping; Unity stops them when the object is
        // disabled.
        StartCoroutine(checkIfPlayerInRange());
    }

    private void fire()
    {
        canFire = false;

        // The windup sound plays only after the initial landing and only while this turret is on
        // screen.
        if (BLevelProgress.LandedFromInitialFall && !playedWindupSound && rend.isVisible)
        {
            BAudioManager.Instance.CreateAndPlayAudio(windupSound, false, .7f);
            playedWindupSound = true;
        }

        TrackEntry entry = spineAnim.AnimationState.SetAnimation(0, "Attack", false);
        // At 1.25 speed a 1.0 s clip plays in 0.8 s, and waitForShootEnd divides by timeScale to
        // match.
        entry.timeScale = 1.25f;

        if (waitForShootEnd == null)
        {
            var playbackTime = Utilities.GetTimeForClip(spineAnim, "Attack") / entry.timeScale;
            waitForShootEnd = new WaitForSeconds(playbackTime);
        }

        StartCoroutine(cooldownFire());

        // The handler is attached to this attack's TrackEntry, so each shot subscribes anew.
        entry.Event += handleEvent;
    }

    private IEnumerator cooldownFire()
    {
        yield return waitForShootEnd;

        yield return cooldownDelay;

        // Clearing the shared flags lets the next cycle of any turret play its sounds again.
        playedWindupSound = false;
        playedShootSound = false;

        canFire = true;
    }

    private void handleEvent(TrackEntry _entry, Spine.Event _event)
    {
        switch (_event.Data.Name)
        {
            case "BulletStart":
                // A projectile spawns on every BulletStart even off screen; only the sound checks
                // visibility.
                BEffectsPool.CreateTurretProjectile(spawnLoc.position, direction);
                if (!playedShootSound && rend.isVisible)
                {
                    playedShootSound = true;
                    BAudioManager.Instance.CreateAndPlayAudio(shootSound, false, .7f);
                }
                break;
        }
    }
}
