using UnityEngine;

/// <summary>
/// Facing state of the player. Facing is the sign of the object's x scale: positive faces right,
/// negative faces left. Turning flips the scale, which mirrors the art and the child hitboxes, and
/// sets the Animator's "Turn" trigger, which plays the turn (BCharacterMove holds the run during it).
/// </summary>
public class BDirectionFace : MonoBehaviour
{
    private Animator am;

    public bool FacingRight
    {
        get { return transform.localScale.x >= 0f; }
    }

    /// <summary>
    /// +1 facing right, -1 facing left.
    /// </summary>
    public int FacingDirection
    {
        get { return FacingRight ? 1 : -1; }
    }

    private void Awake()
    {
        am = GetComponentInChildren<Animator>();
    }

    public void SetFaceLeft()
    {
        setFacing(-1f);
    }

    public void SetFaceRight()
    {
        setFacing(1f);
    }

    /// <summary>
    /// Drops a turn not yet played (on revive).
    /// </summary>
    public void ResetTurningFlag()
    {
        am.ResetTrigger("Turn");
    }

    private void setFacing(float _sign)
    {
        Vector3 scale = transform.localScale;
        float newX = Mathf.Abs(scale.x) * _sign;
        if (!Mathf.Approximately(newX, scale.x))
        {
            am.SetTrigger("Turn");
        }

        scale.x = newX;
        transform.localScale = scale;
    }
}
