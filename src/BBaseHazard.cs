using UnityEngine;

/// <summary>
/// Common base of the hazards. It declares no collision messages, so subclasses such as
/// BSpikeHazard declare OnCollisionStay2D and OnCollisionExit2D themselves.
/// </summary>
public class BBaseHazard : MonoBehaviour
{
}
