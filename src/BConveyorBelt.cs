using UnityEngine;

/// <summary>
/// A conveyor belt tile. It carries a player standing on it (centred over it) along at speed
/// (negative: to the left), unless the player uses the Anvil, which keeps full control. Its
/// collision edges live in BLevelGenerator.ConveyorBeltsLines, keyed by this component, so the
/// dash sweep stops at it.
/// </summary>
public class BConveyorBelt : MonoBehaviour
{
    [SerializeField] private float speed = 3f;

    private void OnCollisionStay2D(Collision2D _collision)
    {
        Rigidbody2D body = _collision.rigidbody;
        if (body == null || body.GetComponent<BPlayerAgent>() == null || body.position.y < transform.position.y || Mathf.Abs(body.position.x - transform.position.x) > 0.5f || PlayerManager.CanUseGear(Gear.Anvil))
        {
            return;
        }

        body.position += Vector2.right * speed * Time.fixedDeltaTime;
    }
}
