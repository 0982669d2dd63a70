using UnityEngine;

/// <summary>
/// Sits next to every AudioSource so BAudioManager can mute music and sound effects separately. It
/// is added by BAudioManager.CreateAndPlayAudio and must also be on audio sources placed in scenes.
/// </summary>
public class BAudioType : MonoBehaviour
{
    public AudioType Type;
}
