/*
 * Moves the player horizontally each physics step, runs a short dash from the attack input, and
 * knocks the player back into a spinning rebound when a dash is cut short by a wall or an enemy.
 * The input handlers store a direction, and FixedUpdate turns it into a force toward a speed cap
 * chosen by grounded, airborne or rebound state; FixedUpdate and LateUpdate also track landing and
 * falling. The attack input starts waitForDash, which predicts how far the dash can go and then
 * drives velocity with a fixed-step tween until that time runs out or a hit message arrives. A
 * recorded hit makes checkIfHitAnything start a knockback tween, and a non-null reboundTween is
 * what marks the rebound state until Update ends it. Every static member reaches the component
 * through one static instance that Awake sets and OnDestroy clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine;

// Handles player horizontal movement.
// Also controls when a rebound treats the player like it just hit something.
public class BCharacterMove : MonoBehaviour 
{
    /// <summary>
    /// What stopped a dash. Wall and Enemy both lead to a rebound in checkIfHitAnything, and None
    /// means the dash ran its full time.
    /// </summary>
    private enum InterruptType 
    {
        None,
        Wall,
        Enemy
    }

    private static BCharacterMove instance;
    /// <summary>
    /// boxCheck, offset and mask set up the enemy search box for an Anvil landing. Awake computes
    /// all three from the AOE size.
    /// </summary>
    private static Vector2 boxCheck;
    private static Vector3 offset;
    private static int mask;
    /// <summary>
    /// A hit buffer shared by the Anvil box cast and the dash enemy raycasts. Its size of 10 limits
    /// how many enemies one Anvil landing can damage.
    /// </summary>
    private readonly static RaycastHit2D[] anvilCheck = new RaycastHit2D[10];
    /// <summary>
    /// With the DoubleDown perk, one dash can skip its cooldown. waitForDash clears this flag when
    /// it skips, and it is set again only when a cooldown finishes.
    /// </summary>
    private static bool canDoubleDown = true;
    private Vector2 input;
    /// <summary>
    /// A latch: the first direction pressed is kept until OnInputReleased, so pressing the other
    /// direction meanwhile does nothing.
    /// </summary>
    private bool isInputDown = false;
    /// <summary>
    /// Non-null while a dash runs. FixedUpdate skips its movement code and the attack input refuses
    /// a second dash while it is set.
    /// </summary>
    private Coroutine dashCoroutine = null;
    /// <summary>
    /// Height of the last fall checkpoint. It is set on the first grounded frame and afterwards
    /// only moves down, in LateUpdate.
    /// </summary>
    private float yLastFrame;
    private bool wasGroundedLastFrame;
    /// <summary>
    /// Fall tracking in LateUpdate starts only after the first grounded frame.
    /// ForceResetHitGroundOnce clears this so the next landing resets the checkpoint.
    /// </summary>
    private bool hitGroundFirstTime;
    /// <summary>
    /// Set by the hit messages while a dash runs. calculatedInterrupt holds the prediction made
    /// before the dash moves.
    /// </summary>
    private InterruptType dashInterrupt;
    private InterruptType calculatedInterrupt;
    private bool coolDownTimeActive = false;
    /// <summary>
    /// The knockback tween. While it is non-null the player counts as rebounding (inReboundTween),
    /// which changes accel, friction and the speed cap.
    /// </summary>
    private Tweener reboundTween = null;
    private bool freezeInput;
    /// <summary>
    /// Set by InterruptReboundOnDamage and read by Update, which then ends the rebound early.
    /// </summary>
    private bool tookDamageWhileInRebound;
    private bool isFalling;
    private bool canPlayLandSound = true;
    /// <summary>
    /// Speed caps are the base value plus agent.Speed, read once in Awake. For example, Speed 1
    /// gives 9 grounded, 8 airborne and 7 in a rebound.
    /// </summary>
    private float groundedMaxSpeed;
    private float airMaxSpeed;
    private float reboundMaxSpeed;
    /// <summary>
    /// These coroutine handles also act as flags: a handle is non-null only while its timed effect
    /// lasts.
    /// </summary>
    private Coroutine afterBurnerRoutine;
    private Coroutine reflexRoutine;
    private Coroutine decoyCoroutine;
    private GameObject decoyCopy;
    /// <summary>
    /// Reused list of level segments that overlap the player's vertical span. It is cleared on each
    /// dash prediction and starts with room for 100.
    /// </summary>
    private List<LineSegment> relevantLinesCache = new List<LineSegment>(100);

    [SerializeField] private Transform reboundSpinObject;
    [SerializeField] protected PlayerAgentData data;
    private BReboundDash rebound;
    private BDirectionFace dirFacer;
    private BGroundedState gndState;
    private Rigidbody2D rb;
    private Animator am;
    private BPlayerAgent agent;
    private BPlayerDealDamageHitbox damageDealer;
    private Collider2D envCollider;
    private GameObject dashTrailEffect;


    /// <summary>
    /// Resets state that a death during a dash or rebound can leave behind: the spin, the trail
    /// effect and the Static or Kinematic body type. Clearing only the dash handle lets FixedUpdate
    /// move the player again and lets the attack input start a new dash.
    /// </summary>
    public static void OnRevive()
    {
        if (instance == null) return;

        instance.stopReboundSpinTween();

        if (instance.dashTrailEffect != null)
        {
            BEffectsPool.Instance.dashTrailPool.Release(instance.dashTrailEffect);
            instance.dashTrailEffect = null;
        }

        instance.rb.bodyType = RigidbodyType2D.Dynamic; 

        instance.dashCoroutine = null;
        instance.dirFacer.ResetTurningFlag();
    }

    /// <summary>
    /// Freezing makes FixedUpdate use zero input and blocks dashes. _stopMotion also clears
    /// horizontal velocity straight away.
    /// </summary>
    public static void FreezeCharacterMove(bool _freeze, bool _stopMotion=false)
    {
        if (instance == null) return;

        instance.freezeInput = _freeze;
        if (_freeze && _stopMotion)
        {
            instance.rb.velocity = new Vector2(0, instance.rb.velocity.y);
            instance.rb.DOKill();           // kills the rebound tween if there is one
        }
    }

    public static void InterruptReboundOnDamage()
    {
        // OR-assignment keeps a flag that is already set, and damage taken outside a rebound sets
        // nothing.
        instance.tookDamageWhileInRebound |= instance.inReboundTween;
    }

    /// <summary>
    /// ControlledFall lowers gravity to 0.7. doReboundForDashInterrupt raises it back to 1 for the
    /// knockback, and Update calls this again when the rebound ends.
    /// </summary>
    public static void CheckIfControlledFallPerk()
    {
        if (PlayerManager.IsPerkEquipped(Perk.ControlledFall))
        {
            instance.rb.gravityScale = 0.7f;
        }
    }

    public static void SetCanPlayLandSound(bool _canPlayLandSound)
    {
        instance.canPlayLandSound = _canPlayLandSound;
    }

    /// <summary>
    /// True for 0.5 seconds after landing from a fall while QuickReflexes is equipped.
    /// </summary>
    public static bool InReflexMode
    {
        get
        {
            if (instance != null)
            {
                return instance.reflexRoutine != null;
            }

            return false;
        }
    }

    public static bool InRebound
    {
        get
        {
            if (instance != null)
            {
                return instance.inReboundTween;
            }

            return false;
        }
    }

    public static bool IsFalling
    {
        get
        {
            if (instance != null)
            {
                return instance.isFalling;
            }

            return false;
        }
    }

    /// <summary>
    /// Later components overwrite the static instance, so the static API acts on whichever one
    /// awoke last.
    /// </summary>
    void Awake()
    {
        instance = this;

        rb = GetComponent<Rigidbody2D>();
        gndState = GetComponent<BGroundedState>();
        dirFacer = GetComponent<BDirectionFace>();
        agent = GetComponent<BPlayerAgent>();
        rebound = GetComponent<BReboundDash>();
        am = GetComponentInChildren<Animator>();
        damageDealer = GetComponentInChildren<BPlayerDealDamageHitbox>();
        envCollider = GetComponentInChildren<PolygonCollider2D>();
        
        float perkSpeed = agent.Speed;
        groundedMaxSpeed = 8f + perkSpeed;
        airMaxSpeed = 7f + perkSpeed;
        reboundMaxSpeed = 6f + perkSpeed;

        mask = 1 << LayerMask.NameToLayer("Enemy");
        // The box is twice the AOE size on each axis and is centred one AOE height above the
        // player. Its bottom edge is therefore at the player's y; for an AOE of 1×1 world units it
        // covers x ±1 and y from 0 to 2.
        Vector2 blockSize = DesignValues.Gears.AnvilAOESize * BLevelGenerator.WorldSpacePerBlock;
        boxCheck = new Vector2(2f * blockSize.x, 2f * blockSize.y);
        offset = new Vector3(0, blockSize.y, 0);

        canDoubleDown = true;
    }

    /// <summary>
    /// Coroutines stop when the GameObject is deactivated, so a dash or cooldown could never reach
    /// the lines that clear these. Resetting them here makes dashing possible again.
    /// </summary>
    void OnEnable()
    {
        coolDownTimeActive = false;
        dashCoroutine = null;
    }

    void OnDestroy()
    {
        instance = null;
        // The decoy coroutine runs on BCoroutine.Instance and can outlive this component, so the
        // shared handle is cleared here as well.
        PlayerManager.DecoyHandle = null;
    }

    void FixedUpdate()
    {
        bool isGrounded = gndState.IsGround;

        // While a dash runs, the coroutine sets velocity itself and this method must not add
        // forces. A dead player still gets animator updates, always with grounded set to true.
        if (agent.IsDead || agent.InKnockback || dashCoroutine != null) 
        {
            if (agent.IsDead) updateAnimatorState(true);
            return;
        }
        
        // On the first ground contact the fall checkpoint is set to the current height, so the
        // spawn drop is not counted.
        if (!hitGroundFirstTime && isGrounded)
        {
            hitGroundFirstTime = true;
            yLastFrame = transform.position.y;
        }

        // speed is -1, 0 or 1 from the latched input.
        float speed = freezeInput ? 0f : input.x;

        // Just Landed.
        if (!wasGroundedLastFrame && isGrounded)
        {
            BEffectsPool.CreateSpineEffect(BEffectsPool.Instance.landDustPool, transform.position, false, false, 1f);

            if (canPlayLandSound)
            {
                // With Anvil gear the landing plays a heavier sound and a downward camera shake.
                if (PlayerManager.CanUseGear(Gear.Anvil))
                {
                    BAudioManager.Instance.CreateAndPlayAudio(data.anvilLand, false, 0.6f, UnityEngine.Random.Range(0.9f, 1.1f));
                    BCameraShake.Instance.CustomShake(Vector3.down * 0.35f, 0.25f);
                }
                else
                {
                    BAudioManager.Instance.CreateAndPlayAudio(data.normalLand, false, 0.8f, UnityEngine.Random.Range(0.9f, 1.1f));
                }
            }

            // If the player lands on the ground and is still holding the movement input direction, force her initial velocity
            // so that the character is light on her feet b/c the animation would look a little awkward w/o it.
            if (!Mathf.Approximately(0f, speed) && DesignValues.GameFeel.IgnoreAccelIfJustLanded) 
                rb.velocity = new Vector2(Mathf.Sign(speed) * groundedMaxSpeed, 0f);

            // Every enemy in the box takes 2 damage and is knocked away from the player. The x
            // sign comes from which side of the player the enemy is on, and the y value is always
            // the design value.
            if (PlayerManager.CanUseGear(Gear.Anvil))
            {
                int cast = Physics2D.BoxCastNonAlloc(transform.position + offset, boxCheck, 0, Vector2.zero, anvilCheck, 0f, mask);
                for (int i = 0; i < cast; i++)
                {
                    RaycastHit2D hit = anvilCheck[i];

                    BBaseEnemyAgent otherAgent = hit.rigidbody.GetComponent<BBaseEnemyAgent>();
                    float mod = Mathf.Sign((hit.rigidbody.transform.position - transform.position).x);
                    Vector2 kockback = new Vector2(mod * DesignValues.Gears.AnvilKockback.x, DesignValues.Gears.AnvilKockback.y);

                    otherAgent.TakeDamage(2, kockback);
                }
            }
        }

        // A landing that ends a fall clears the flag. With QuickReflexes it also restarts the
        // 0.5-second reflex window, stopping any window already running.
        if (isFalling && isGrounded)
        {
            isFalling = false;

            if (BTutorialManager.InTutorial) BTutorialManager.DecrementFloorCount();

            if (PlayerManager.IsPerkEquipped(Perk.QuickReflexes))
            {
                Utilities.SafeStopCoroutine(this, ref reflexRoutine);
                reflexRoutine = StartCoroutine(waitForReflexes());
            }
        }

        // Faces the dir of input if there is input.
        if (dashCoroutine == null && !freezeInput)
        {
            // A direction of 0 leaves facing as it is, so releasing input does not turn the
            // player.
            setFacingDir(Mathf.Approximately(0f, speed) ? 0 : (int)Mathf.Sign(speed));
        }

        // Don't apply an input that will make the character go into a wall.
        int wallDir = gndState.WallDirection;
        // When the held direction equals the wall side, for example wall at 1 and holding right,
        // input is dropped so the player does not push into the wall. Holding away from the wall
        // still works.
        if (Mathf.Approximately(speed, wallDir) && !Mathf.Approximately(speed, 0f))
        {
            speed = 0f;
        }

        #region Apply movement movement.
        // Air control is weaker than ground control, and weakest during a rebound.
        float accel = 15f;
        if (!isGrounded)
            accel = inReboundTween ? 2f : 11f;

        float friction = 1f;
        if (!isGrounded)
            friction = inReboundTween ? 2f : 0.9f;

        // Apply movement.
        if (!am.GetCurrentAnimatorStateInfo(0).IsName("Turn"))
        {
            float maxSpeed = groundedMaxSpeed;
            if (!isGrounded)
                maxSpeed = inReboundTween
                            ? reboundMaxSpeed
                            : airMaxSpeed;

            float speedModifier = 1f;
            if (inAfterBurner) speedModifier += 0.2f;
            if (BComboMeter.InCombo) speedModifier += 0.05f;
            maxSpeed *= speedModifier;

            // The force is accel times (target speed minus friction times current speed). It
            // settles where velocity equals target divided by friction. Grounded friction is 1, so
            // 9 gives 9; airborne 8 divided by 0.9 gives about 8.9; a rebound's 7 divided by 2
            // gives 3.5.
            rb.AddForce(new Vector2((speed * maxSpeed - rb.velocity.x * friction) * accel, 0));

            // Zero out to try reach leniency for stopping while already in the air.
            bool goingTooSlow = Mathf.Approximately(speed, 0f)           // the player isn't supplying input
                                && !rebound.AllowedToDashForRebound      // they aren't rebounding off something
                                && !inReboundTween;                      // and they aren't rebounding at all
            // With no input, horizontal velocity snaps to zero unless a rebound is active. The
            // force above is then also zero, so the player stops dead.
            rb.velocity = new Vector2(goingTooSlow ? 0f : rb.velocity.x, rb.velocity.y);
        }
        else
        {
            // During the Turn animation state, horizontal motion is held at zero.
            rb.velocity = new Vector2(0f, rb.velocity.y);
        }
        #endregion

        updateAnimatorState(isGrounded);
        // Saved after the landing checks so that the "just landed" case fires on exactly one step.
        wasGroundedLastFrame = isGrounded;
    }

    /// <summary>
    /// Ends a rebound outside of dashes in two cases: damage was taken, or the player is grounded
    /// and the first tween found on the spin object is past half of its current loop. The spin
    /// loops every 0.075 seconds, so a landing usually ends the rebound within that time. Ending
    /// kills the knockback, stops horizontal motion and restores ControlledFall gravity.
    /// </summary>
    void Update()
    {
        if (dashCoroutine == null)
        {
            if (am.GetBool("Rebounding"))
            {
                var tween = DOTween.TweensByTarget(reboundSpinObject);
                if (tween != null && tween.Count > 0)
                {
                    float progress = tween[0].ElapsedPercentage(false);
                    if (tookDamageWhileInRebound || (progress > 0.5f && gndState.IsGround))
                    {
                        tookDamageWhileInRebound = false;

                        reboundTween.Kill();
                        reboundTween = null;
                        am.SetFloat("HorizontalSpeed", 0f);
                        rb.velocity = new Vector2(0f, rb.velocity.y);
                        am.SetBool("Rebounding", false);
                        CheckIfControlledFallPerk();
                    }
                }
            }
        }
    }

    // Updates the right to fall counter.
    // Is called in late update to ensure the play is in the air 
    // before checking.
    void LateUpdate()
    {
        // The checkpoint moves only in steps larger than 1 unit. For example, checkpoint 10 and
        // player at 8.9 marks falling, adds 1.1 to score progression if the camera is creeping,
        // and moves the checkpoint to 8.9. Rises and small dips change nothing.
        if (!SecretRoomManager.InSecretRoom)
        {
            if (hitGroundFirstTime)
            {
                if (transform.position.y + 1f < yLastFrame)
                {
                    isFalling = true;

                    if (BCameraCreepAndFollow.Instance != null && BCameraCreepAndFollow.Instance.DoCreep)
                        PlayerManager.IncreaseScoreProgression(Mathf.Abs(yLastFrame - transform.position.y));

                    yLastFrame = transform.position.y;
                }
            }
        }
    }

    ////////////////////////////////////////////
    // Private Properties
    private bool inReboundTween
    {
        get
        {
            return reboundTween != null;
        }
    }
    /// <summary>
    /// True for 1 second after a dash with AfterBurner, which adds 20% to the speed cap in
    /// FixedUpdate.
    /// </summary>
    private bool inAfterBurner
    {
        get
        {
            return afterBurnerRoutine != null;
        }
    }

    private void updateAnimatorState(bool isGrounded)
    {
        float horizontal = Mathf.Abs(rb.velocity.x);
        am.SetFloat("HorizontalSpeed", horizontal);

        float vertical = rb.velocity.y;
        // While grounded, upward velocity is reported as 0, so ground contact never shows as
        // rising.
        if (isGrounded && vertical > 0)
        {
            vertical = 0f;
        }
        am.SetFloat("VerticalVelocity", vertical);

        am.SetBool("Grounded", isGrounded);
    }

    private void setFacingDir(int _dir)
    {
        if (!enabled || agent.IsDead) return;

        if (_dir == -1 && dirFacer.FacingRight)
            dirFacer.SetFaceLeft();
        else if (_dir == 1 && !dirFacer.FacingRight)
            dirFacer.SetFaceRight();
    }

    private void onMovementButtonInput(int _dir)
    {
        if (!enabled || agent.IsDead) return;

        if (!isInputDown)
        {
            isInputDown = true;
            input.x = _dir;
        }
    }

    /// <summary>
    /// The dash uses the facing direction, not the held input. It needs no active cooldown and no
    /// dash already running.
    /// </summary>
    private void onAttackButtonInput()
    {
        if (!enabled || agent.IsDead || freezeInput) return;

        if (!coolDownTimeActive && dashCoroutine == null)
        {
            dashCoroutine = StartCoroutine(waitForDash(dirFacer.FacingDirection));            
        }
    }

    /// <summary>
    /// Knocks the player back against the facing direction with a slight upward part. The returned
    /// tween becomes reboundTween, which puts movement into rebound mode until Update or a new dash
    /// ends it.
    /// </summary>
    private void doReboundForDashInterrupt()
    {
        BCameraShake.Instance.MediumShake();
        Vector2 direction = new Vector2(-1 * dirFacer.FacingDirection, 0.2f);

        if (PlayerManager.IsPerkEquipped(Perk.ControlledFall)) 
            rb.gravityScale = 1f;

        // Interrupt Dash.
        // Rebound Movement
        reboundTween = Utilities.DoSafeKnockback(rb, agent.ColliderSize, direction, 7f, 0.75f, null, null);

        // Set Rebound Anim
        am.SetBool("Rebounding", true);
    }

    private void stopReboundSpinTween()
    {
        // After the kill, an instant rotate to zero that completes at once snaps the spin object
        // upright.
        reboundSpinObject.DOKill();
        reboundSpinObject.DORotate(Vector3.zero, 0f).Kill(complete: true);
    }

    private void startReboundSpinTween()
    {
        // Each 0.075-second loop turns another 180 degrees, and incremental loops add up. The spin
        // keeps going until stopReboundSpinTween kills it; its sign follows facing.
        int modifier = dirFacer.FacingRight ? 180 : -180;
        reboundSpinObject.DOLocalRotate(Vector3.forward * modifier, 0.075f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
    }

    /// <summary>
    /// A Wall hit always plays the hit sound, but a rebound starts only if the player still faces
    /// the dash direction, and it does not allow a rebound dash. An Enemy hit always rebounds and
    /// allows one. Resetting to None turns a second call into a no-op that returns false.
    /// </summary>
    private bool checkIfHitAnything(int _dir)
    {
        if (dashInterrupt == InterruptType.Wall)
        {
            BAudioManager.Instance.CreateAndPlayAudio(data.dashHit);

            if (dirFacer.FacingDirection == _dir)
            {
                rebound.SetAllowDashForRebound(false);
                doReboundForDashInterrupt();
            }

            dashInterrupt = InterruptType.None;
            return true;
        }
        else if (dashInterrupt == InterruptType.Enemy)
        {
            rebound.SetAllowDashForRebound(true);
            doReboundForDashInterrupt();
            dashInterrupt = InterruptType.None;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Predicts the dash length in two passes, then reports the shorter of the two distances
    /// through _setter, synchronously. A Wall result replaces an Enemy type even when the enemy is
    /// nearer.
    /// </summary>
    private void getAttemptedDistanceForDash(int _dir, float fullDistance, bool _overExtendForEnemy, Action<float, InterruptType> _setter)
    {
        // Calc for nearby enemy.
        int cast = 0;
        float dist = fullDistance;
        InterruptType type = InterruptType.None;
        int layermask = 1 << LayerMask.NameToLayer("Enemy");
        Vector2 rayOffset = Vector2.zero;
        Vector2 direction = Vector2.right * _dir;
        // Enemy pass: rays at heights from 0.2 up to 1 in steps of 0.2. The first ray that hits
        // uses its first recorded hit distance and adds 0.2, or 0.55 when over-extending. For
        // example, a hit at 1.5 gives 1.7, or 2.05 with Wings.
        for (float i = 0.2f; i <= 1f; i += 0.2f)
        {
            rayOffset.y = i;
            Vector2 originOfRay = transform.position;
            originOfRay += rayOffset;

            cast = Physics2D.RaycastNonAlloc(originOfRay, direction.normalized, anvilCheck, fullDistance, layermask);
            if (cast > 0)
            {
                RaycastHit2D h = anvilCheck[0];

                dist = Mathf.Min(dist, h.distance);
                dist += _overExtendForEnemy ? 0.55f : 0.2f;
                type = InterruptType.Enemy;
                break;
            }
        }

        float accum = 0f;
        Vector3 currentMin = envCollider.bounds.min;
        Vector3 currentMax = envCollider.bounds.max;
        Vector3 increment = Vector3.right;

        // Keeps only segments whose y-range overlaps the collider bounds. Level, breakable-wall
        // and conveyor lines are all filtered the same way.
        relevantLinesCache.Clear();
        cast = BLevelGenerator.EnvLines.Count;
        for (int i = 0; i < cast; i++)
        {
            LineSegment pair = BLevelGenerator.EnvLines[i];
            Vector3 start = pair.Point1;
            Vector3 end = pair.Point2;

            float min = Mathf.Min(start.y, end.y);
            float max = Mathf.Max(start.y, end.y);

            bool skip = min > currentMax.y || max < currentMin.y;
            if (!skip)
                relevantLinesCache.Add(pair);
        }

        if (BLevelGenerator.BreakableWallLines != null)
        {
            foreach (KeyValuePair<BBreakableWall, List<LineSegment>> breakable in BLevelGenerator.BreakableWallLines)
            {
                List<LineSegment> breakableLines = breakable.Value;

                cast = breakableLines.Count;
                for (int i = 0; i < cast; i++)
                {
                    LineSegment pair = breakableLines[i];
                    Vector3 start = pair.Point1;
                    Vector3 end = pair.Point2;

                    float min = Mathf.Min(start.y, end.y);
                    float max = Mathf.Max(start.y, end.y);

                    bool skip = min > currentMax.y || max < currentMin.y;
                    if (!skip)
                        relevantLinesCache.Add(pair);
                }
            }
        }
        
        if (BLevelGenerator.ConveyorBeltsLines != null)
        {
            foreach (KeyValuePair<BConveyorBelt, List<LineSegment>> belt in BLevelGenerator.ConveyorBeltsLines)
            {
                List<LineSegment> beltLines = belt.Value;

                cast = beltLines.Count;
                for (int i = 0; i < cast; i++)
                {
                    LineSegment pair = beltLines[i];
                    Vector3 start = pair.Point1;
                    Vector3 end = pair.Point2;

                    float min = Mathf.Min(start.y, end.y);
                    float max = Mathf.Max(start.y, end.y);

                    bool skip = min > currentMax.y || max < currentMin.y;
                    if (!skip)
                        relevantLinesCache.Add(pair);
                }
            }
        }

        cast = relevantLinesCache.Count;
        bool hitWall = false;
        // Wall pass: the collider's bounds box slides along _dir in 0.05 steps until any kept
        // segment crosses it. For example, a hit after 40 steps gives 2.0 and Wall. A box already
        // touching a wall gives 0, which makes the dash time 0.
        while (true) 
        {
            for (int i = 0; i < cast; i++)
            {
                LineSegment pair = relevantLinesCache[i];
                Vector3 start = pair.Point1;
                Vector3 end = pair.Point2;

                if (BoxLineIntersection.LineIntersectBox(start, end, currentMin, currentMax))
                {
                    type = InterruptType.Wall;
                    hitWall = true;
                    break;
                }
            }

            if (hitWall)
                break;

            currentMin += increment * _dir * 0.05f;
            currentMax += increment * _dir * 0.05f;
            accum += 0.05f;

            // Without a wall the sweep stops once past fullDistance, which is then clamped to
            // fullDistance exactly.
            if (accum > fullDistance) {
                accum = fullDistance;
                break;
            }
        }

        _setter(Mathf.Min(accum, dist), type);
    }

    private void playDashPfxAndAudio()
    {
        // IceWand effects take priority over Wings when both are available.
        if (PlayerManager.CanUseGear(Gear.IceWand))
        {
            // Spawn Particle System.
            BEffectsPool.CreateIceDashEffect(transform.position, !dirFacer.FacingRight, transform);
            
            // Audio.
            BAudioManager.Instance.CreateAndPlayAudio(data.iceDash, false, 0.5f, UnityEngine.Random.Range(0.9f, 1.1f));
        }
        else if (PlayerManager.CanUseGear(Gear.Wings))
        {
            BEffectsPool.CreateSpineEffect(BEffectsPool.Instance.dashPathPool, transform.position, !dirFacer.FacingRight, false, 1f);
            BAudioManager.Instance.CreateAndPlayAudio(data.wingsDash, false, 1f, UnityEngine.Random.Range(0.9f, 1.1f));
        }
        else
        {
            BEffectsPool.CreateSpineEffect(BEffectsPool.Instance.dashPathPool, transform.position, !dirFacer.FacingRight, false, 1f);
            BAudioManager.Instance.CreateAndPlayAudio(data.normalDashes);
        }
    }
    
    ////////////////////////////////////////////
    // Coroutines
    private IEnumerator waitForDash(int _dir)
    {
        // Runs one dash from start to cooldown. A dash cancels any rebound first. Dashing is set
        // only when TweensByTarget returns null for the spin object.
        WaitForFixedUpdate fixedUpdateWait = new WaitForFixedUpdate();

        // Kill the spin rebound tween.
        reboundTween.Kill();
        reboundTween = null;

        // Set an animator state to true to get the "do-si-dough" animation.
        BroadcastMessage("onDashStarted");
        if (DOTween.TweensByTarget(reboundSpinObject) == null) 
            am.SetBool("Dashing", true);

        // PFX and Audio
        playDashPfxAndAudio();

        // Screen shake
        BCameraShake.Instance.CustomShake(new Vector3(0.15f, 0.15f, 0f), 0.15f);

        // Shoot Paintballs.
        if (PlayerManager.CanUseGear(Gear.PaintballGun)) StartCoroutine(shootPaintballs(_dir));

        // Decoy
        if (PlayerManager.IsPerkEquipped(Perk.Decoy) && decoyCoroutine == null)
        {
            // The decoy runs on a shared coroutine host, and only one can run at a time.
            decoyCoroutine = BCoroutine.Instance.StartCoroutine(waitForDecoy());
        }

        dashInterrupt = InterruptType.None;
        calculatedInterrupt = InterruptType.None;

        // Move the collider to the end of the dash if possible.
        bool usingWings = PlayerManager.CanUseGear(Gear.Wings);

        // Velocity is worked out before the Wings scaling, so a Wings dash moves at the same speed
        // for 1.7 times as long. IceWand, checked later, raises the speed 1.5 times and overrides
        // the modifier with 2.
        float modifier = 1.75f;
        float fullDistance = 4.5f * BLevelGenerator.WorldSpacePerBlock;
        float velocity = fullDistance / 0.16f;
        
        if (usingWings)
        {
            fullDistance *= 1.7f;
            modifier = 1.35f;
        }

        // Stop the charcter in place.
        rb.bodyType = RigidbodyType2D.Static;
        yield return fixedUpdateWait;

        // Switch to kinematic for the dash.
        rb.bodyType = RigidbodyType2D.Kinematic;
        yield return fixedUpdateWait;

        dashTrailEffect = BEffectsPool.CreateDashTrailSpineEffect(transform.position, !dirFacer.FacingRight, transform);

        if (PlayerManager.CanUseGear(Gear.IceWand))
        {
            velocity *= 1.5f;
            modifier = 2f;
        }
        
        float attemptedDistane = 0f;
        getAttemptedDistanceForDash(_dir, fullDistance, usingWings, (dist, type) =>
        {
            attemptedDistane = dist;
            calculatedInterrupt = type;
        });

        // The tween's cosine averages about 0.64 over its run. In the ideal case, modifier 1.75
        // moves the player about 1.1 times the predicted distance within dashTime.
        float dashTime = attemptedDistane / velocity;
        bool wasGroundedAtStart = gndState.IsGround;

        // Offset the player pos to not hit the ground if the dash is purely horizontal
        rb.position += Vector2.up * 0.05f;

        float t = 0f;
        Tween tween = DOTween.To(() => t, (_t) =>
        {
            t = _t;

            // https://www.desmos.com/calculator/yjr6sdmjso
            float x = modifier * _dir * velocity * Mathf.Cos((t * Mathf.PI) / 2);
            Vector2 newVel = rb.velocity;
            newVel.x = x;
            rb.velocity = newVel;
        }, 1f, dashTime).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear);

        // Tipper gives the damage hitbox the dash tween. waitForCooldown clears it.
        if (PlayerManager.IsPerkEquipped(Perk.Tipper))
            damageDealer.DashTween = tween;

        float time = 0f;
        bool didWingLift = false;
        // Ends early on the first fixed step after a hit message sets dashInterrupt.
        while (time <= dashTime - Time.fixedDeltaTime && dashInterrupt == InterruptType.None)
        {
            yield return fixedUpdateWait;
            time += Time.fixedDeltaTime;

            // At 70% of the dash, a grounded Wings dash that is not in a rebound turns into a
            // lift. Vertical speed is sqrt(2·g·h) for a 3-block rise; for example, with g of 9.81
            // and 1-unit blocks it is about 7.7. The real rise depends on gravityScale.
            if (!didWingLift && time / (dashTime - Time.fixedDeltaTime) >= 0.7f)
            {
                didWingLift = true;

                if (wasGroundedAtStart && usingWings)
                {
                    if (BReboundDash.InRebound) continue;

                    float height = 3f * BLevelGenerator.WorldSpacePerBlock;
                    tween.Kill();           // need to kill this to turn off physics / dash because the dash is Fixed Time
                    float ySpeed = Mathf.Sqrt(Mathf.Abs(Physics2D.gravity.y) * height * 2);

                    rb.bodyType = RigidbodyType2D.Dynamic;
                    rb.velocity = new Vector2(rb.velocity.x, ySpeed);
                }
            }
        }

        // In case the rays didn't properly predict the dash, use the dash, b/c 
        // the player visually is running into the wall in this case.
        if (dashInterrupt == InterruptType.None && calculatedInterrupt == InterruptType.Wall)
            dashInterrupt = calculatedInterrupt;
        
        tween.Kill();
        // The body returns to physics at rest before hit handling, so a rebound starts from zero
        // velocity.
        rb.bodyType = RigidbodyType2D.Dynamic;
        rb.velocity = Vector2.zero;

        bool hitSomething = false;

        if (checkIfHitAnything(_dir))
        {
            am.SetBool("Dashing", false);
            hitSomething = true;       
        }

        if (dashTrailEffect != null)
        {
            BEffectsPool.Instance.dashTrailPool.Release(dashTrailEffect);
            dashTrailEffect = null;
        }

        // Throw a little dust in the air when stopping.
        if (gndState.IsGround)
            BEffectsPool.CreateSpineEffect(BEffectsPool.Instance.stopDustPool, transform.position, dirFacer.FacingRight, false, 1f);

        // This is for animation only. Leave both walls for animation blending.
        yield return new WaitForSeconds(0.03f);

        if (am.GetBool("Dashing"))
            am.SetBool("Dashing", false);

        // A second check catches a hit message that arrived during the 0.03-second wait.
        if (!hitSomething)
            checkIfHitAnything(_dir);

        // Clearing the handle lets FixedUpdate and the attack input work again.
        dashCoroutine = null;
        SendMessage("onDashEnded");

        // The cooldown uses the prediction, not the actual hit. It is 0.1 seconds after a
        // predicted wall or enemy, otherwise 0.05 with Wings and 0.25 without. With DoubleDown,
        // the first dash skips it and the next dash gets it.
        if (PlayerManager.IsPerkEquipped(Perk.DoubleDown) && canDoubleDown)
            canDoubleDown = false;
        else
            StartCoroutine(waitForCooldown(calculatedInterrupt != InterruptType.Enemy && calculatedInterrupt != InterruptType.Wall
                                            ? usingWings ? 0.05f : 0.25f 
                                            : 0.1f));

        if (PlayerManager.IsPerkEquipped(Perk.AfterBurner))
        {
            // A new dash restarts the 1-second AfterBurner window instead of stacking it.
            if (inAfterBurner) Utilities.SafeStopCoroutine(this, ref afterBurnerRoutine);
            afterBurnerRoutine = StartCoroutine(waitForAfterBurner());
        }
    }

    /// <summary>
    /// canDoubleDown is restored only when a cooldown finishes.
    /// </summary>
    private IEnumerator waitForCooldown(float _time)
    {
        coolDownTimeActive = true;
        yield return new WaitForSeconds(_time);
        coolDownTimeActive = false;
        canDoubleDown = true;

        if (PlayerManager.IsPerkEquipped(Perk.Tipper))
            damageDealer.DashTween = null;
    }

    private IEnumerator shootPaintballs(int _dir)
    {
        // Fires three shots 0.1 seconds apart in the dash direction, separately from the dash.
        for (int i = 0; i < 3; ++i)
        {
            BEffectsPool.CreatePaintballEffect(transform.position, _dir);
            BAudioManager.Instance.CreateAndPlayAudio(data.paintballShots);
            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator waitForAfterBurner()
    {
        yield return new WaitForSeconds(1f);
        afterBurnerRoutine = null;
    }

    private IEnumerator waitForReflexes()
    {
        yield return new WaitForSeconds(0.5f);
        reflexRoutine = null;
    }

    private IEnumerator waitForDecoy()
    {
        // In a secret room no decoy spawns and the handle is cleared at once.
        if (SecretRoomManager.InSecretRoom)
        {
            decoyCoroutine = null;
            yield break;
        }

        Rigidbody2D drb = null;
        // The decoy copies the animator object once, tinted grey, and the copy is reused later.
        // Frozen X and rotation let it only fall.
        if (decoyCopy == null)
        {
            decoyCopy = Instantiate(am.gameObject);
            Spine.Unity.SkeletonAnimator cAm = decoyCopy.GetComponent<Spine.Unity.SkeletonAnimator>();
            cAm.skeleton.SetColor(new Color(0.7f, 0.7f, 0.7f));

            drb = decoyCopy.AddComponent<Rigidbody2D>();
            decoyCopy.AddComponent<BoxCollider2D>();

            // Set Constrains
            drb.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;

            decoyCopy.layer = LayerMask.NameToLayer("PlayerDecoy");
        }
        else
        {
            drb = decoyCopy.GetComponent<Rigidbody2D>();
            decoyCopy.SetActive(true);
        }

        PlayerManager.DecoyHandle = decoyCopy;

        // Set Pos, scale.
        decoyCopy.transform.position = am.transform.position;
        Vector3 scale = decoyCopy.transform.localScale;
        // Makes the decoy's x-scale sign match the player's, so it faces the same way.
        scale.x = Mathf.Abs(scale.x) * Mathf.Sign(transform.localScale.x);
        decoyCopy.transform.localScale = scale;

        float time = 0;
        // The decoy lasts 5 seconds, counted per frame only outside secret rooms, and is fully
        // frozen inside one. After it hides, another 5 seconds pass before a new decoy can start.
        while (time < 5f)
        {
            if (SecretRoomManager.InSecretRoom)
            {
                if (decoyCopy != null)
                {
                    drb.constraints = RigidbodyConstraints2D.FreezeAll;
                }
            }
            else
            {
                if (decoyCopy != null)
                {
                    drb.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
                }
                
                time += Time.deltaTime;
            }

            yield return null;
        }
        
        decoyCopy.SetActive(false);
        PlayerManager.DecoyHandle = null;
        yield return new WaitForSeconds(5f);

        decoyCoroutine = null;
    }

    ////////////////////////////////////////////
    // Public Methods
    public void ForceResetHitGroundOnce() 
    {
        // The next ground contact will reset the fall checkpoint.
        hitGroundFirstTime = false;
    }

    // Tells this obj about input, then forwards it to onMovementButtonInput
    public void OnInputLeft() 
    {
        onMovementButtonInput(-1);
    }
    public void OnInputRight() 
    {
        onMovementButtonInput(1);
    }
    public void OnAttackButtonInput() 
    {
        onAttackButtonInput();
    }
    public void OnInputReleased() 
    {
        // Clears both the direction and the latch, so the next press is accepted.
        input.x = 0f;
        isInputDown = false;
    }

    // Messages
    private void onDashHitEnemy() 
    {
        // Sets the interrupt that stops the dash loop on its next fixed step.
        dashInterrupt = InterruptType.Enemy;
    }

    private void onDashHitWall() 
    {
        dashInterrupt = InterruptType.Wall;
    }

    ////////////////////////////////////////////
    // State Messages

    // On Re-bound state enter message.
    // We use this for polish, so please forgive the stupid wording of it all.
    public void OnReboundStateEnter()
    {
        // The spin starts and stops with the animator's rebound state.
        startReboundSpinTween();
    }

    // State Exit
    public void OnReboundStateExit()
    {
        stopReboundSpinTween();
    }
}
