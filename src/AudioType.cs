// The audio channel kinds (game enum). Declared in the global namespace, so it shadows UnityEngine.AudioType.

/// <summary>
/// Whether a sound is music or a sound effect (each has its own mute switch).
/// </summary>
public enum AudioType
{
    Music,
    Sfx
}
