using System;
using UnityEngine;

/// <summary>
/// Sound effects of the player's landings and dashes. The plural fields are pools that one clip is picked from.
/// It is the player's inspector data (BCharacterMove.data).
/// </summary>
[Serializable]
public class PlayerAgentData
{
    public AudioClip anvilLand;
    public AudioClip normalLand;
    public AudioClip dashHit;
    public AudioClip iceDash;
    public AudioClip wingsDash;
    public AudioClip[] normalDashes;
    public AudioClip[] paintballShots;
}
