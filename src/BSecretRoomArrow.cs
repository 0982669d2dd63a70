// BSecretRoomArrow: marker on the arrows that hint at secret-room transporters.
using UnityEngine;

/// <summary>
/// Marks an arrow that points at a secret-room transporter. SecretRoomManager finds every arrow and
/// hides it when the player enters a room.
/// </summary>
public class BSecretRoomArrow : MonoBehaviour
{
}
