/*
 * Records which tutorial chunks the player has seen, one bool flag per tutorial, shared through
 * the static Instance; the class is marked serializable so its flags can be saved.
 */
using UnityEngine;
using DG.Tweening;

#region Tutorial Data
// Data that holds which tutorial chunks the player has seen
[System.Serializable]
public class TutorialChunkData {
    public bool DoneSpikeTutorial;
    public bool DoneSwitchDoorTutorial;
    public bool DoneTurretTutorial;
    public bool DoneConveyorTutorial;
    public bool DoneGhostTutorial;
    public bool DonePigeonTutorial;
    public bool DoneRobitTutorial;
    public bool DoneCopterTutorial;
    public bool DoneSlimeTutorial;
    public bool DoneBugheadTutorial;

    /// <summary>
    /// Starts with every flag false; the field is public and not readonly, so callers can replace
    /// the whole object.
    /// </summary>
    public static TutorialChunkData Instance = new TutorialChunkData();
}
#endregion
