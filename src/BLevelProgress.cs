using UnityEngine;

/// <summary>
/// Progress of the current run. CanWarpToBeach and CanWarpToJunkyard are saved unlocks set by the
/// results screen. LandedFromInitialFall turns true once the player first stands on ground after
/// the fall that opens each stage; the combo drain and the turret wind-up sound wait for it.
/// SaveLoadManager saves the warp unlocks.
/// </summary>
public class BLevelProgress : MonoBehaviour
{
    public static bool CanWarpToBeach { get; set; }
    public static bool CanWarpToJunkyard { get; set; }
    public static bool LandedFromInitialFall { get; private set; }

    private void Awake()
    {
        LandedFromInitialFall = false;
    }

    private void Update()
    {
        if (LandedFromInitialFall || PlayerManager.PlayerHandle == null)
        {
            return;
        }

        BGroundedState ground = PlayerManager.PlayerHandle.GetComponent<BGroundedState>();
        if (ground != null && ground.IsGround)
        {
            LandedFromInitialFall = true;
        }
    }

    private void OnDestroy()
    {
        LandedFromInitialFall = false;
    }
}
