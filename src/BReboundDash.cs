// BReboundDash: rebound state of the player after a dash hits something.
using UnityEngine;

/// <summary>
/// Rebound state on the player. After a dash hits an enemy the rebound allows an immediate new dash
/// (and keeps the player's sideways speed); after a wall it does not. The permission ends when the
/// rebound ends or the next dash starts.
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

    public void SetAllowDashForRebound(bool _allow)
    {
        AllowedToDashForRebound = _allow;
    }

    private void Update()
    {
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
