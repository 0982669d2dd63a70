using UnityEngine;

/// <summary>
/// Holds the normal and the secret-room background art of a scene. SwitchToSecretBG shows one and
/// hides the other on every switcher in the scene.
/// </summary>
public class BEnvironmentSwitcher : MonoBehaviour
{
    [SerializeField] private GameObject normalBackground;
    [SerializeField] private GameObject secretBackground;

    public static void SwitchToSecretBG(bool _secret)
    {
        foreach (BEnvironmentSwitcher switcher in FindObjectsOfType<BEnvironmentSwitcher>())
        {
            switcher.show(_secret);
        }
    }

    private void show(bool _secret)
    {
        if (normalBackground != null)
        {
            normalBackground.SetActive(!_secret);
        }

        if (secretBackground != null)
        {
            secretBackground.SetActive(_secret);
        }
    }
}
