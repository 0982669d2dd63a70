using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads a scene for the overlays' navigation buttons. The load happens at once, with no timer, so
/// it also works while the game is paused (Time.timeScale 0).
/// </summary>
public class BEmptySceneDebug : MonoBehaviour
{
    /// <summary>
    /// Loads _scene. Both callers pass (true, false); what the two flags meant is not known (the
    /// class name hints at passing through an empty scene to free memory), and they are not used.
    /// </summary>
    public static void GoToScene(string _scene, bool _option1, bool _option2)
    {
        SceneManager.LoadScene(_scene);
    }
}
