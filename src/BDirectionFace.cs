// BDirectionFace: which way the player faces; flips the player by its x scale.
using UnityEngine;

/// <summary>
/// Facing state of the player. Facing is the sign of the object's x scale: positive faces right,
/// negative faces left. Turning flips the scale, which mirrors the art and the child hitboxes.
/// </summary>
public class BDirectionFace : MonoBehaviour
{
    /// <summary>
    /// Set when the facing changes; cleared by ResetTurningFlag (on revive).
    /// </summary>
    private bool turning;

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

    public void SetFaceLeft()
    {
        setFacing(-1f);
    }

    public void SetFaceRight()
    {
        setFacing(1f);
    }

    public void ResetTurningFlag()
    {
        turning = false;
    }

    private void setFacing(float _sign)
    {
        Vector3 scale = transform.localScale;
        float newX = Mathf.Abs(scale.x) * _sign;
        if (!Mathf.Approximately(newX, scale.x))
        {
            turning = true;
        }

        scale.x = newX;
        transform.localScale = scale;
    }
}
