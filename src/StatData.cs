using System;
using UnityEngine;

/// <summary>
/// Prefabs of the pips of a stat row: acquired, locked, and the "+" pip that becomes a button.
/// It is the inspector data BStatItemUI.imageData.
/// </summary>
[Serializable]
public class StatData
{
    public GameObject AcquiredPrefab;
    public GameObject LockedPrefab;
    public GameObject AddPrefab;
}
