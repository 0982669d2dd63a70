/*
 * Fades the screen in, waits 1.5 real seconds, turns on scrolling of the credits component, then
 * removes itself.
 */
using UnityEngine;
using System.Collections;

public class BCreditsScene : MonoBehaviour {

	// Use this for initialization
	IEnumerator Start () {
		BScreenFade.StartFadeToClear (1f, true, null, .2f);
		BCreditTextScroll scroll = GetComponent<BCreditTextScroll> ();
		yield return new WaitForSecondsRealtime (1.5f);
		scroll.AllowScrolling = true;
		Destroy (this);
	}
}
