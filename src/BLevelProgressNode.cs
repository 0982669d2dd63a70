/*
 * Switches a progress marker from its off image to its on image once the level slider reaches this
 * node's threshold, polling every 0.1s. The change is one-way: after the first match, polling
 * stops. For example, a threshold of 0.5 turns the node on at the first check that sees 0.5 or
 * more.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BLevelProgressNode : MonoBehaviour
{
    [Range(0,1)]
    [SerializeField]
    private float percentToTurnOn;
    [SerializeField]
    private GameObject offImage;
    [SerializeField]
    private GameObject onImage;
    [SerializeField]
    private Slider levelProgressSlider;

    private bool keepChecking = true;

    private void Start()
    {
        StartCoroutine(checkIfShouldTurnOn());
    }

    private IEnumerator checkIfShouldTurnOn()
    {
        while(keepChecking)
        {
            if (levelProgressSlider.value >= percentToTurnOn)
            {
                keepChecking = false;
                offImage.SetActive(false);
                onImage.SetActive(true);
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
}
