using UnityEngine;

/// <summary>
/// Bank of sound clips shared by code that has no inspector fields of its own (ads, turrets,
/// secret rooms). One sits in the Gameplay scene; Instance is set in Awake.
/// </summary>
public class BPartyDashAudio : MonoBehaviour
{
    public static BPartyDashAudio Instance { get; private set; }

    public AudioClip TurretBreakSound;
    public AudioClip HealSound;
    public AudioClip SecretRoomSound;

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
}
