using UnityEngine;
using UnityEngine.SceneManagement;

/*  
	The purpose of this script is to move to the gameplay scene, because there is a problem of our buttons switching the state 
	to selected if the mouse cursor is not in the button's position at gameplay start.
*/
public class Custom_ToS : MonoBehaviour
{
    public string nextScene;

	void Start()
    {
    }

    void Update()
    {
    }

    public void NextLevel()
    {
        // nextScene must name a scene in the build settings, or the load fails.
        SceneManager.LoadScene(nextScene);
    }
}
