using UnityEngine;

/// <summary>
/// Moves the gameplay camera down. While DoCreep is set it scrolls down at creepSpeed (scaled by
/// the difficulty's camera speed modifier) once the player has landed from the stage's opening
/// fall; while DoFollow is set it also moves down to keep a falling player no more than
/// followDistance below its centre. It never moves up by itself.
/// Moves are relative, so a camera shake on the same object still works.
/// </summary>
public class BCameraCreepAndFollow : MonoBehaviour
{
    public static BCameraCreepAndFollow Instance { get; private set; }

    [SerializeField] private float creepSpeed = 1f;
    [SerializeField] private float followDistance = 1f;
    [SerializeField] private bool doCreep = true;
    [SerializeField] private bool doFollow = true;

    public bool DoCreep
    {
        get { return doCreep; }
    }

    public bool DoFollow
    {
        get { return doFollow; }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void SetCreep(bool _creep)
    {
        doCreep = _creep;
    }

    /// <summary>
    /// Stops (true) or resumes (false) following the player.
    /// </summary>
    public void FreezeCamMovement(bool _freeze)
    {
        doFollow = !_freeze;
    }

    /// <summary>
    /// Puts the camera's centre _distance below the player at once.
    /// </summary>
    public void KeepCameraDistanceFromPlayer(float _distance)
    {
        Transform player = playerTransform();
        if (player != null)
        {
            moveY(player.position.y - _distance - transform.position.y);
        }
    }

    /// <summary>
    /// Brings the camera back to the player for a revive, so the player is in view again.
    /// </summary>
    public void ResetForRevive()
    {
        KeepCameraDistanceFromPlayer(followDistance);
    }

    private void LateUpdate()
    {
        if (doCreep && BLevelProgress.LandedFromInitialFall)
        {
            float modifier = 1f;
            if (BDifficultyManager.Instance != null && BDifficultyManager.Instance.CamSpeedModifier > 0f)
            {
                modifier = BDifficultyManager.Instance.CamSpeedModifier;
            }

            moveY(-creepSpeed * modifier * Time.deltaTime);
        }

        if (doFollow)
        {
            Transform player = playerTransform();
            if (player != null)
            {
                float targetY = player.position.y - followDistance;
                if (targetY < transform.position.y)
                {
                    moveY(targetY - transform.position.y);
                }
            }
        }
    }

    private void moveY(float _delta)
    {
        transform.position = transform.position + new Vector3(0f, _delta, 0f);
    }

    private static Transform playerTransform()
    {
        return PlayerManager.PlayerHandle != null ? PlayerManager.PlayerHandle.transform : null;
    }
}
