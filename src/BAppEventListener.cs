/*
 * On pause, creates game notifications and may open the pause overlay; on resume, clears
 * notifications.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class BAppEventListener : MonoBehaviour 
{
	private void OnApplicationPause(bool _lostFocus)
	{
		if (_lostFocus)
		{
            GameNotifications.CreateNotifications();

            // The overlay opens only when it exists and none of these blocking states is active.
            if (BPauseOverlay.Instance != null && !BPauseOverlay.IsPaused && !FreewheelManager.AdIsPlaying && !SecretRoomManager.WorkingOnSecretRoom && !BScreenFade.IsFading && !BResultsOverlay.GameOver && !BLevelEndOverlay.InLevelEnd)
            {
                BPauseOverlay.Instance.Pause();
            }
        }
		else
		{
			GameNotifications.ClearNotifications();
        }
	}
}
