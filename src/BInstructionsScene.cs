/*
 * Reveals a full-screen continue button half a second after the scene starts; pressing it loads
 * the Gameplay scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BInstructionsScene : MonoBehaviour
{
    public GameObject FullScreenNextButton;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(0.5f);

        FullScreenNextButton.SetActive(true);
    }

    public void ProgressToNextScene()
    {
        SceneManager.LoadScene("Gameplay");
    }
}
