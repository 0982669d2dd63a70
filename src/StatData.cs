// Inspector data of one stat-pip row (BStatItemUI.imageData): the three pip prefabs.
using System;
using UnityEngine;

/// <summary>
/// Prefabs of the pips of a stat row: acquired, locked, and the "+" pip that becomes a button.
/// </summary>
[Serializable]
public class StatData
{
    public GameObject AcquiredPrefab;
    public GameObject LockedPrefab;
    public GameObject AddPrefab;
}
