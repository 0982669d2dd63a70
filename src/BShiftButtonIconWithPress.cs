/*
 * Swaps two icon objects for the pressed and unpressed looks; each method sets both objects, so
 * exactly one is active afterwards.
 */
using UnityEngine;

public class BShiftButtonIconWithPress : MonoBehaviour
{
    [SerializeField] private GameObject unpressedIcon;
    [SerializeField] private GameObject pressedIcon;

    public void ShiftIconDown()
    {
        unpressedIcon.SetActive(false);
        pressedIcon.SetActive(true);
    }

    public void ShiftIconUp()
    {
        unpressedIcon.SetActive(true);
        pressedIcon.SetActive(false);
    }
}
