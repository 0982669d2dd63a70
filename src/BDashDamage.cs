using UnityEngine;

/// <summary>
/// Sits on the player root next to BCharacterMove and listens to its dash messages: InDash is true
/// from "onDashStarted" until "onDashEnded".
/// Turrets read it, since a dash breaks them.
/// </summary>
public class BDashDamage : MonoBehaviour
{
    public static bool InDash { get; private set; }

    private void onDashStarted()
    {
        InDash = true;
    }

    private void onDashEnded()
    {
        InDash = false;
    }

    private void OnDisable()
    {
        InDash = false;
    }
}
