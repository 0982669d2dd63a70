using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Damages the player only while they stand on top of a spike, judged from contact normals and from
/// how many spikes they touch at once.
/// </summary>
public class BSpikeHazard : BBaseHazard
{
    const float hitboxBuffer = .05f; //Needed for floating point borders where editor material rendering causes issues.

    public static bool PlayerOnSpike { get; private set; }

    /// <summary>
    /// Shared by every spike, so the count is how many spikes the player touches right now.
    /// </summary>
    private static HashSet<BSpikeHazard> collidedWith = new HashSet<BSpikeHazard>();

    void OnCollisionStay2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            if (!collidedWith.Contains(this))
                collidedWith.Add(this);

            // A normal of (0, -1) means the contact is on this spike's top face, so side and
            // underside touches never hurt.
            if (other.contacts.Length > 0 && Mathf.Approximately(other.contacts[0].normal.y, -1))
            {
                var player = other.gameObject.GetComponent<BPlayerAgent>();

                // Touching two or more spikes at once means the player cannot be resting on a
                // neighbouring ground edge, so no edge test is needed.
                var isPlayerOnSpike = collidedWith.Count > 1; //If there's more than 1 spike we should never even check

                //If we're already true, don't check again. If we're false, then we're still possibly going to change our mind.
                if (!isPlayerOnSpike && other.contacts.Length > 1)
                {
                    //Handle edges by cross-referencing collisons.
                    var obj1Point = other.contacts[0].point;
                    var obj2Point = other.contacts[1].point;

                    var Obj1PointTransformed = transform.InverseTransformPoint(obj1Point);
                    var Obj2PointTransformed = transform.InverseTransformPoint(obj2Point);

                    var groundSize = other.contacts[0].collider.bounds.size.x;

                    // Two contact points spanning nearly the full collider width mean the player
                    // covers the spike rather than hanging off its edge. For a width of 1, a span
                    // of 0.95 or more counts.
                    if (Mathf.Abs(Obj1PointTransformed.x - Obj2PointTransformed.x) >= groundSize - hitboxBuffer)
                        isPlayerOnSpike = true;
                }

                PlayerOnSpike = isPlayerOnSpike;

                if (isPlayerOnSpike)
                {
                    var direction = player.GetComponent<BDirectionFace>();

                    player.TakeDamage(1, Vector2.left * direction.FacingDirection + Vector2.up * .5f);
                }
            }
        }
    }

    void OnCollisionExit2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            if (collidedWith.Contains(this))
                collidedWith.Remove(this);

            // Cleared on any exit, even while another spike is still touched; that spike's next
            // stay callback sets it again.
            PlayerOnSpike = false;
        }
    }
}
