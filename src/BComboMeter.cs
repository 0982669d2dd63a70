/*
 * Tracks one combo meter from 0 to 1 in static state and shows it on a slider. The meter fills
 * through IncrementComboMeter and drains each frame in Update while the camera creep is active.
 * Filling it to 1 starts a combo: the player becomes invulnerable and blinks, combo music replaces
 * the paused music and the slider pulses. Draining it to 0 undoes these. The static methods act
 * through the live component stored in Awake, so one must exist when they are called, and any gain
 * briefly stops the drain.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class BComboMeter : MonoBehaviour{

	private static BComboMeter instance;

	/// <summary>
	/// Kept static so the meter and InCombo outlive a destroyed component; a new one copies the
	/// value back into its slider in Start.
	/// </summary>
	private static float comboMeter;
	/// <summary>
	/// Read once in Start: when set, the new meter begins full and already in a combo, then the
	/// flag is cleared.
	/// </summary>
	public static bool DoInstaCombo;
	public static bool InCombo { get; private set; }

	[SerializeField]
	private Slider slider;

	[SerializeField]
	private AudioClip comboStartSound;
	[SerializeField]
	private AudioClip comboEndSound;
	[SerializeField]
	private AudioClip comboMusic;

	private Tweener pulseTween;
	private Coroutine pauseDecreaseRoutine;
	private BComboBlinker comboBlink;

	public static void IncrementComboMeter (float _multiplier) {
		if (BCameraCreepAndFollow.Instance && BCameraCreepAndFollow.Instance.DoCreep) {
			// Gains are halved during a combo; with combo stat 10 and multiplier 1, each call adds
			// 1/25 = 0.04, so 25 calls fill an empty meter.
			float increaseDistance = calculateComboIncrease () * (InCombo ? 0.5f : 1) * _multiplier;

			instance.changeCombo (increaseDistance);
			// Approximately is enough here because changeCombo clamps an overfilled meter to
			// exactly 1.
			if (!InCombo && Mathf.Approximately (1, comboMeter)) {
				instance.startCombo ();
			}
		}
	}

	public static void InstaFillCombo() {
		instance.changeCombo (1f);

		if( !InCombo && Mathf.Approximately (1, comboMeter) )
		{
			instance.startCombo();
		}
	}

	public static void Reset () {
		if (instance != null) {
			instance.changeCombo (-1f);
		}
		comboMeter = 0;
		InCombo = false;
	}

	private static float calculateComboIncrease () {
		float combo = PlayerManager.CurrentBaseStat.Combo + PlayerManager.CurrentAcquiredStat.Combo;
		// Number of calls needed to fill from empty: stat 0 gives 25 + 12.5 = 37.5, stat 10 gives
		// 25, and a stat above 10 lowers it further.
		float timeToFill = 25 + 12.5f * (10 - combo) / 10;
		return 1 / timeToFill;
	}

	private static float calculateComboDecrease () {
		float combo = PlayerManager.CurrentBaseStat.Combo + PlayerManager.CurrentAcquiredStat.Combo;
		// Seconds to drain a full meter during a combo: stat 0 gives about 6.67 s and stat 10
		// gives 6.67 + 13.33 = 20 s; the Frenzy perk multiplies this by 1.2, so 20 s becomes 24 s.
		float timeToEmpty = 60f / 9f + (40f / 3f) * combo / 10;
		float frenzyMultiplier = PlayerManager.IsPerkEquipped (Perk.Frenzy) ? 1.2f : 1;
		float timeToEmtpyWithFrenzy = timeToEmpty * frenzyMultiplier;
		return 1 / timeToEmtpyWithFrenzy;
	}

	private void Awake () {
		instance = this;
	}

	private IEnumerator Start () {
		if (DoInstaCombo) {
			startCombo ();
			comboMeter = 1;
			DoInstaCombo = false;
		}
		// Final burn forces combo state. Once the drain runs with an empty meter, Update ends the
		// combo and then kills the player.
		if (BPlayerAgent.InFinalBurn) {
			InCombo = true;
		}
		if (InCombo) {
			startPulseTween ();
		}

		slider.normalizedValue = comboMeter;
		// The slider's position depends on the player's max health, so it waits frame by frame
		// until a player exists.
		while (PlayerManager.PlayerHandle == null) {
			yield return null;
		}
		setComboSliderToNotCoverHearts ();
	}
	private void Update () {
		// Adds the blink when a combo is active but has none, for example when the combo began
		// before a player existed.
		if (InCombo && comboBlink == null && PlayerManager.PlayerHandle != null) {
			comboBlink = BComboBlinker.AddBlinkForDuration (PlayerManager.PlayerHandle.gameObject, -1);
		}

		// No drain before the first landing, without stats, or while the player is missing or
		// dead.
		if (!BLevelProgress.LandedFromInitialFall || PlayerManager.CurrentBaseStat == null || PlayerManager.CurrentAcquiredStat == null || PlayerManager.PlayerHandle == null || PlayerManager.PlayerHandle.IsDead) {
			return;
		}
		if (pauseDecreaseRoutine == null && BCameraCreepAndFollow.Instance && BCameraCreepAndFollow.Instance.DoCreep) {
			// Outside a combo the meter leaks at 18% of the in-combo rate, so with stat 0 a full
			// meter empties in about 6.67 / 0.18 ≈ 37 s.
			float decreaseDistance = -1 * calculateComboDecrease () * (InCombo ? 1f : 0.18f) * Time.deltaTime;
			changeCombo (decreaseDistance);

			// Ending the combo reverses startCombo: invulnerability, music, pulse and blink stop,
			// and the slider scale that the pulse changed is reset.
			if (InCombo && Mathf.Approximately (0, comboMeter)) {
				InCombo = false;
				if( PlayerManager.PlayerHandle != null )
				{
					PlayerManager.PlayerHandle.StopInvulnerable( );
				}
				BAudioManager.Instance.CreateAndPlayAudio (comboEndSound);
				BAudioManager.Instance.StopMusic (1f, 1);
				BAudioManager.Instance.TogglePauseMusic (false);
				stopPulseTween();
				slider.transform.localScale = Vector3.one;

				if( BPlayerAgent.InFinalBurn )
				{
					PlayerManager.PlayerHandle.DoInstantKill( Vector2.up );
				}
			}
		}
	}

	private void OnDestroy () {
		instance = null;

		stopPulseTween ();
	}

	private void startCombo () {
		InCombo = true;
		if (PlayerManager.PlayerHandle != null) {
			PlayerManager.PlayerHandle.MakePlayerInvulnerable ();
			comboBlink = BComboBlinker.AddBlinkForDuration (PlayerManager.PlayerHandle.gameObject, -1);
		}
		BAudioManager.Instance.CreateAndPlayAudio (instance.comboStartSound);
		BAudioManager.Instance.TogglePauseMusic (true);
		BAudioManager.Instance.PlayMusic (comboMusic, null, 0, 1f, 1);
		instance.startPulseTween ();
	}

	private void changeCombo (float _delta) {
		comboMeter += _delta;
		// Clamping keeps the meter in 0..1, so a delta of -1 or +1 always empties or fills it.
		comboMeter = Mathf.Clamp01 (comboMeter);
		
		// The slider eases to the new value over 0.1 s, while comboMeter itself changes at once.
		slider.DOValue (comboMeter, 0.1f).SetEase (Ease.Linear);

		// Only gains pause the drain, and restarting the routine makes the pause count from the
		// latest gain.
		if (_delta > 0) {
			Utilities.SafeStopCoroutine (this, ref pauseDecreaseRoutine);
			pauseDecreaseRoutine = StartCoroutine (pauseComboDecrease ());
		}
	}

	private void startPulseTween () {
		// Any running pulse is killed first so loops never stack; the new tween scales to 1.05 and
		// back forever.
		stopPulseTween ();
		pulseTween = instance.slider.transform.DOScale (1.05f, 0.36585f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
	}

	private void stopPulseTween () {
		if (pulseTween != null) {
			pulseTween.Kill ();
			pulseTween = null;
		}
		if (comboBlink != null) {
			comboBlink.Stop ();
			comboBlink = null;
		}
	}

	private IEnumerator pauseComboDecrease () {
		// Always yields, so the routine outlives StartCoroutine and is not left set once done.
		yield return new WaitForSeconds (0);
		pauseDecreaseRoutine = null;
	}

	private void setComboSliderToNotCoverHearts () {
		RectTransform rt = transform as RectTransform;
		Vector2 newPosition = rt.anchoredPosition;
		// Placed lower when max health is above 6: 8 gives -215, 6 gives -150.
		newPosition.y = PlayerManager.PlayerHandle.MaxHealth > 6 ? -215 : -150;
		rt.anchoredPosition = newPosition;
	}
}
