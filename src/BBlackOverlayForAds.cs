/*
 * Publishes itself through a static Instance, set in Start and cleared on destroy, so other code
 * can reach its overlay object.
 */
using UnityEngine;

public class BBlackOverlayForAds : MonoBehaviour
{
    public static BBlackOverlayForAds Instance;

    public GameObject BlackOverlayForAds;
    
    private void Start()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
