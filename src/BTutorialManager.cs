using UnityEngine;

/// <summary>
/// Tutorial flow. InTutorial is saved (true in a new save) and changes the pause menu's restart and
/// quit prompts. The tutorial counts the floors the player drops through; the count starts from
/// tutorialFloors when this component wakes, and the tutorial is over (and saved so) when it runs out.
/// SaveLoadManager saves InTutorial.
/// </summary>
public class BTutorialManager : MonoBehaviour
{
    public static bool InTutorial { get; set; } = true;

    /// <summary>
    /// Floors still to drop in the tutorial.
    /// </summary>
    public static int FloorsRemaining { get; private set; }

    [SerializeField] private int tutorialFloors;

    /// <summary>
    /// Called by BCharacterMove each time the player lands after falling a floor in the tutorial.
    /// </summary>
    public static void DecrementFloorCount()
    {
        if (FloorsRemaining > 0 && --FloorsRemaining == 0)
        {
            InTutorial = false;
            SaveLoadManager.Save();
        }
    }

    private void Awake()
    {
        FloorsRemaining = tutorialFloors;
    }
}
