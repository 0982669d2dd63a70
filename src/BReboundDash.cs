using UnityEngine;

/// <summary>
/// Rebound state on the player. After a dash hits an enemy the rebound allows an immediate new dash
/// (and keeps the player's sideways speed); after a wall it does not. The permission ends when the
/// rebound ends or the next dash starts. It also plays the part of the Animator's rebound state: when
/// the "Rebounding" parameter turns on or off it calls BCharacterMove.OnReboundStateEnter / Exit,
/// which start and stop the spin whose progress ends the rebound.
/// </summary>
public class BReboundDash : MonoBehaviour
{
    /// <summary>
    /// A rebound is in progress (BCharacterMove's rebound tween is running).
    /// </summary>
    public static bool InRebound
    {
        get { return BCharacterMove.InRebound; }
    }

    public bool AllowedToDashForRebound { get; private set; }

    private Animator am;
    private BCharacterMove move;
    private bool inReboundState;

    private void Awake()
    {
        am = GetComponentInChildren<Animator>();
        move = GetComponent<BCharacterMove>();
    }

    public void SetAllowDashForRebound(bool _allow)
    {
        AllowedToDashForRebound = _allow;
    }

    private void Update()
    {
        if (am.GetBool("Rebounding") != inReboundState)
        {
            inReboundState = !inReboundState;
            if (inReboundState)
            {
                move.OnReboundStateEnter();
            }
            else
            {
                move.OnReboundStateExit();
            }
        }

        // BCharacterMove starts the rebound in the same call that sets the permission, so by the
        // next frame a rebound is running unless it has already ended.
        if (AllowedToDashForRebound && !BCharacterMove.InRebound)
        {
            AllowedToDashForRebound = false;
        }
    }

    /// <summary>
    /// Broadcast by BCharacterMove when a dash starts: the rebound's dash has been used.
    /// </summary>
    private void onDashStarted()
    {
        AllowedToDashForRebound = false;
    }
}
