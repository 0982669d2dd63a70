using UnityEngine;

/// <summary>
/// Door between the level and a secret room. The player touching a level door enters a room
/// through it (SecretRoomManager.EnterSecretRoom); touching the door of a room leaves the room
/// (ExitSecretRoom). After the player comes back out of a room, SecretRoomManager calls
/// OnExitSecretRoom on the nearest transporter, which closes it for good.
/// It is a door tile, placed at level edges and in rooms.
/// </summary>
public class BSecretRoomTransporter : MonoBehaviour
{
    /// <summary>
    /// True once the player has been through this door and back.
    /// </summary>
    public bool Used { get; private set; }

    private void OnTriggerEnter2D(Collider2D _other)
    {
        BPlayerAgent player = _other.GetComponentInParent<BPlayerAgent>();
        if (player == null || SecretRoomManager.WorkingOnSecretRoom)
        {
            return;
        }

        if (SecretRoomManager.InSecretRoom)
        {
            SecretRoomManager.ExitSecretRoom();
        }
        else
        {
            SecretRoomManager.EnterSecretRoom(player.transform.position);
        }
    }

    public void OnExitSecretRoom()
    {
        Used = true;

        foreach (Collider2D trigger in GetComponentsInChildren<Collider2D>())
        {
            trigger.enabled = false;
        }
    }
}
