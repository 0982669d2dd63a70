/// <summary>
/// Whether a sound is music or a sound effect (each has its own mute switch).
/// Declared in the global namespace, so it shadows UnityEngine.AudioType.
/// </summary>
public enum AudioType
{
    Music,
    Sfx
}
