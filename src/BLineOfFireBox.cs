// BLineOfFireBox: marker on the Line of Fire perk's knockback box.
using UnityEngine;

/// <summary>
/// Marks the pooled knockback box of the Line of Fire perk. A turret touched by a collider that
/// carries this component breaks (BTurretHazard.OnTriggerEnter2D).
/// </summary>
public class BLineOfFireBox : MonoBehaviour
{
}
