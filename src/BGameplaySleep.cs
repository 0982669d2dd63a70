/*
 * Freezes gameplay by setting Time.timeScale to 0 for a span of real seconds or rendered frames,
 * then sets it back to 1; a request made while one is running is ignored.
 */
using UnityEngine;
using System.Collections;

public class BGameplaySleep : MonoBehaviour {

	private Coroutine sleepRoutine;
	private static BGameplaySleep instance;
	public static BGameplaySleep Instance {
		get {
			if (instance == null) {
				instance = SingletonScriptGenerator.Create<BGameplaySleep> ();
			}
			return instance;
		}
	}

	void Awake () {
		instance = this;
	}

	void OnDestroy () {
		instance = null;
	}

	public void Sleep(float _seconds){
		if (sleepRoutine == null)
			sleepRoutine = StartCoroutine (waitForSleep(_seconds));
	}

	public void SleepFrames(uint _frames){
		if (sleepRoutine == null)
			sleepRoutine = StartCoroutine (waitForSleepFrames(_frames));
	}

	private IEnumerator waitForSleep(float _seconds){
		Time.timeScale = 0;
		yield return new WaitForSecondsRealtime (_seconds);
		Time.timeScale = 1;
		sleepRoutine = null;
	}

	private IEnumerator waitForSleepFrames(uint _frames){
		Time.timeScale = 0;
		// With zero frames the loop never runs, so timeScale returns to 1 in the same call and
		// nothing pauses.
		while (_frames > 0) {
			yield return null;
			_frames--;
		}
		Time.timeScale = 1;
		sleepRoutine = null;
	}
}
