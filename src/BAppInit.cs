/*
 * Asks Unity to render at 60 frames per second once the scene starts.
 */
using UnityEngine;

public class BAppInit : MonoBehaviour
{
    private void Start()
    {
        Application.targetFrameRate = 60;
    }
}
