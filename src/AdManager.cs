/*
 * Runs preroll ads and applies their rewards. PlayAdForType logs an analytics event, switches off
 * every active, enabled Renderer, TextMeshProUGUI and Canvas, mutes audio and requests an ad from
 * FreewheelManager. Its completion callback restores rendering and sound, applies the reward for
 * the ad type, then invokes the returned CallbackHelper. The shared Instance also keeps two
 * countdowns, one between earn offers and one between revive offers, and each change to them is
 * followed by SaveLoadManager.Save.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

[System.Serializable]
public class AdManager
{
	/// <summary>
	/// Single shared object behind every static accessor below, so replacing this reference
	/// switches all the counters to the new object's values.
	/// </summary>
	public static AdManager Instance = new AdManager ();


	public enum CFAdType
	{
		Revive, HealStation, EarnStation, PerkStation, EarnResults, Reroll, RerollPerkStation
	}


	/// <summary>
	/// Upper bound for the earn reset: Random.Range(1, 2 + 1) excludes its top value, so the reset
	/// picks 1 or 2.
	/// </summary>
	private const int roundsTillEarnOpportunity = 2; 
	private const int roundsTillFirstEarnOpportunity = 2;
	public bool HasSeenReviveOnce;
	private int roundsSinceLastEarnOpportunity;

	/// <summary>
	/// Upper bound for the revive reset: Random.Range(2, 3 + 1) picks 2 or 3.
	/// </summary>
	private const int roundsTillReviveOpportunity = 3;
	private const int roundsTillFirstReviveOpportunity = 3;
	/// <summary>
	/// Static, so unlike the instance counters it is not carried by the serialized object.
	/// </summary>
	public static bool HasSeenReviveThisRound;
	private int roundsSinceLastReviveOpportunity;


	public AdManager()
	{
		roundsSinceLastEarnOpportunity = roundsTillFirstEarnOpportunity;
		roundsSinceLastReviveOpportunity = roundsTillFirstReviveOpportunity;
		HasSeenReviveOnce = false;
	}


	public static int RoundsSinceLastEarnOpportunity
	{
		get { return Instance.roundsSinceLastEarnOpportunity; }
		private set { Instance.roundsSinceLastEarnOpportunity = value; }
	}


	/// <summary>
	/// Steps the earn countdown down by one and stops at zero. It saves only when the value
	/// changed, so a call at zero neither writes nor goes negative; 2 becomes 1, then 0, then stays
	/// 0. Returns the value after the step.
	/// </summary>
	public static int DecrementRoundsSinceLastEarnOpportunity()
	{
		if (RoundsSinceLastEarnOpportunity > 0)
		{
			RoundsSinceLastEarnOpportunity--;
			SaveLoadManager.Save ();
		}
		
		return RoundsSinceLastEarnOpportunity;
	}


	public static void ResetRoundsSinceLastEarnOpportunity()
	{
		RoundsSinceLastEarnOpportunity = UnityEngine.Random.Range (1, roundsTillEarnOpportunity + 1);
		SaveLoadManager.Save ();
	}


	public static int RoundsSinceLastReviveOpportunity
	{
		get { return Instance.roundsSinceLastReviveOpportunity; }
		private set { Instance.roundsSinceLastReviveOpportunity = value; }
	}


	/// <summary>
	/// Same floor-at-zero countdown as the earn counter, applied to the revive counter.
	/// </summary>
	public static int DecrementRoundsSinceLastReviveOpportunity()
	{
		if (RoundsSinceLastReviveOpportunity > 0)
		{
			RoundsSinceLastReviveOpportunity--;
			SaveLoadManager.Save ();
		}
		
		return RoundsSinceLastReviveOpportunity;
	}


	public static void ResetRoundsSinceLastReviveOpportunity()
	{
		RoundsSinceLastReviveOpportunity = UnityEngine.Random.Range (2, roundsTillReviveOpportunity + 1);
		SaveLoadManager.Save ();
	}


	/// <summary>
	/// Returns the helper at once, before the ad completes; callers attach follow-ups with Add, and
	/// these run from onAdWached after the reward for the type is applied. Rendering and audio are
	/// switched off before the request and are restored only in the completion callback.
	/// </summary>
	public static CallbackHelper PlayAdForType(CFAdType _type, bool _earnCoins = true)
	{
		Analytics.CustomEvent ("Freewheel_Ad_Type", new Dictionary<string, object>
			{
				{ "type", _type.ToString() }
			});

		CallbackHelper _wasSuccessful = new CallbackHelper ();

		// Reset to give a bit of a refractory period for free revive
		if (_type == CFAdType.Revive)
		{
			ResetRoundsSinceLastReviveOpportunity ();
		}
		
		disableRenderingForAds ();
		BAudioManager.Instance.ForceMuteForAds (true);
		// The lambda captures the type, helper and coin flag, and it always passes true for
		// re-enabling, so completion restores what the two lines above switched off.
		FreewheelManager.RequestAd (AdType.Preroll, () => onAdWached (_type, true, _wasSuccessful, _earnCoins));

		return _wasSuccessful;
	}


	/// <summary>
	/// Runs when the ad request reports completion. All seven enum members have a case, so any
	/// defined type marks success; only a value outside the enum leaves wasSuccessful false and
	/// skips the helper.
	/// </summary>
	private static void onAdWached(CFAdType _type, bool _renable, CallbackHelper _helper = null, bool _earnCoins = true)
	{
		if (_renable)
		{
			enableRenderingForAds ();
			BAudioManager.Instance.ForceMuteForAds (false);
		}

		bool wasSuccessful = false;

		switch (_type)
		{
		case CFAdType.Revive: 			onReviveAdWatched (); wasSuccessful = true; break;
		case CFAdType.HealStation: 		onHealStationAdWatched (); wasSuccessful = true; break;
		case CFAdType.EarnStation: 		onEarnStationAdWatched (); wasSuccessful = true; break;
		case CFAdType.PerkStation: 		onPerkStationAdWatched (); wasSuccessful = true; break;
		case CFAdType.EarnResults: 		onEarnResultsAdWatched (_earnCoins); wasSuccessful = true; break;
		case CFAdType.Reroll: 			onRerollAdWatched (); wasSuccessful = true; break;
		case CFAdType.RerollPerkStation:onRerollPerkStationAdWatched (); wasSuccessful = true; break;
		}

		if (wasSuccessful && _helper != null)
			_helper.Invoke ();
	}


	private static void onReviveAdWatched()
	{
		BAudioManager.Instance.CreateAndPlayAudio (BPartyDashAudio.Instance.HealSound, false);

		// Music resumes with 1 during a combo and 0 otherwise, and the camera is reset before the
		// player is revived.
		if (BComboMeter.InCombo)
			BAudioManager.Instance.TogglePauseMusic (false, 1);
		else
			BAudioManager.Instance.TogglePauseMusic (false, 0);

		BCameraCreepAndFollow.Instance.ResetForRevive ();
		PlayerManager.PlayerHandle.Revive ();
	}


	private static void onHealStationAdWatched()
	{
		BAudioManager.Instance.CreateAndPlayAudio (BPartyDashAudio.Instance.HealSound, false);

		PlayerManager.PlayerHandle.Heal (1);
	}


	private static void onEarnStationAdWatched()
	{
		// The gift is rolled right away (Coin100 at 0.75, Coin200 at 0.25); only the overlay spawn
		// goes through WaitAndPerform.
		var gift = GiftSpawner.GetItemForEarnStation ();
		
		BCoroutine.WaitAndPerform (() => 
		{
			BGiftOverlay.SpawnGift (gift);
		});
	}


	private static void onPerkStationAdWatched()
	{
		BPerkStationOverlay.LaunchPerkOverlay ();
	}


	private static void onEarnResultsAdWatched(bool _earnCoins)
	{
		// True rolls between Coin100 and Coin200; false rolls a hat or a perk, and either weight
		// drops to zero when none of that kind remain.
		var gift = GiftSpawner.GetItemForEarnResults (_earnCoins);
		
		BCoroutine.WaitAndPerform (() => 
		{
			BGiftOverlay.SpawnGift (gift);
		});
	}


	private static void onRerollAdWatched()
	{
		BLevelEndOverlay.OnRerollAdWatched ();
	}


	private static void onRerollPerkStationAdWatched()
	{
		BPerkStationOverlay.OnRerollAdWatched ();
	}


	/// <summary>
	/// Components switched off by disableRenderingForAds, held so that enableRenderingForAds turns
	/// back on exactly those; null while nothing is hidden.
	/// </summary>
	private static Renderer[] allRects;
	private static TMPro.TextMeshProUGUI[] allText;
	private static Canvas[] allCanvas;


	private static void disableRenderingForAds()
	{
		// Only objects active and enabled now are captured; anything spawned during the ad, or
		// already hidden by the game, is not re-enabled later.
		allRects = System.Array.FindAll (GameObject.FindObjectsOfType<Renderer> (), r => r.enabled);
		allText = System.Array.FindAll (GameObject.FindObjectsOfType<TMPro.TextMeshProUGUI> (), t => t.enabled);
		allCanvas = System.Array.FindAll (GameObject.FindObjectsOfType<Canvas> (), c => c.enabled);

		for (int i = 0; i < allRects.Length; i++)
		{
			allRects[i].enabled = false;
		}
		
		for (int i = 0; i < allText.Length; i++)
		{
			allText[i].enabled = false;
		}
		
		for (int i = 0; i < allCanvas.Length; i++)
		{
			allCanvas[i].enabled = false;
		}
	}


	/// <summary>
	/// Entries are null-checked because Unity reports destroyed objects as null, so anything
	/// destroyed during the ad is skipped. Clearing each array makes a repeat call restore nothing,
	/// and the black ad overlay is deactivated whenever its instance exists.
	/// </summary>
	private static void enableRenderingForAds()
	{
		if (allRects != null)
		{
			for (int i = 0; i < allRects.Length; i++)
			{
				if (allRects[i] != null)
					allRects[i].enabled = true;
			}
			
			allRects = null;
		}
		
		if (allText != null)
		{
			for (int i = 0; i < allText.Length; i++)
			{
				if (allText[i] != null)
					allText[i].enabled = true;
			}
			
			allText = null;
		}
		
		if (allCanvas != null)
		{
			for (int i = 0; i < allCanvas.Length; i++)
			{
				if (allCanvas[i] != null)
					allCanvas[i].enabled = true;
			}
			
			allCanvas = null;
		}

		if (BBlackOverlayForAds.Instance != null)
			BBlackOverlayForAds.Instance.BlackOverlayForAds.SetActive (false);
	}
}
