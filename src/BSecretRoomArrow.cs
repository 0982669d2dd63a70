using UnityEngine;

/// <summary>
/// Marks an arrow that points at a secret-room transporter. SecretRoomManager finds every arrow and
/// hides it when the player enters a room.
/// </summary>
public class BSecretRoomArrow : MonoBehaviour
{
}
