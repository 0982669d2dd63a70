using System.Collections.Generic;

[System.Serializable]
public class GiftSpawner
{
	public static GiftSpawner Instance = new GiftSpawner ();

	public enum GiftItem { Coin50, Coin100, Coin200, Hat, Perk }


	public System.DateTime TimeSinceLastFreeGift;
	public int FreeGiftWaitTier;


	public GiftSpawner()
	{
		TimeSinceLastFreeGift = System.DateTime.UtcNow;
		FreeGiftWaitTier = 0;
	}


	/// <summary>
	/// Seven days at the capped tier sends the tier back to 1 on the next free gift.
	/// </summary>
	private static readonly System.TimeSpan timeTilResetFreeGiftWaitTier = new System.TimeSpan (7, 0, 0, 0);

	/// <summary>
	/// Saved with the tier, so the week at the cap carries over an app restart; a save made before it
	/// was kept reads the minimum date.
	/// </summary>
	[System.Runtime.Serialization.OptionalField]
	private System.DateTime TimeSinceFreeGiftTierCapped;


	/// <summary>
	/// Indexed by FreeGiftWaitTier; tier 0 has no wait, the last entry (6 hours) is the cap.
	/// </summary>
	public static readonly System.TimeSpan[] HoursTillFreeGift = new System.TimeSpan[]
	{
		new System.TimeSpan (0, 0, 0),
		new System.TimeSpan (0, 2, 0),
		new System.TimeSpan (0, 5, 0),
		new System.TimeSpan (0, 30, 0),
		new System.TimeSpan (1, 0, 0),
		new System.TimeSpan (3, 0, 0),
		new System.TimeSpan (6, 0, 0)
	};


	/// <summary>
	/// Call after a free gift is claimed: advances the wait tier, restarts the wait from now and
	/// saves.
	/// </summary>
	public static void ResetTimeSinceLastFreeGift()
	{
		// The next time we attempt to increment the free gift wait tier we'll reset to 1
		if (Instance.FreeGiftWaitTier == HoursTillFreeGift.Length - 2) // -2 since we want to capture the time since we reach the cap
			Instance.TimeSinceFreeGiftTierCapped = System.DateTime.UtcNow;

		// Increment tier
		Instance.FreeGiftWaitTier = UnityEngine.Mathf.Clamp (Instance.FreeGiftWaitTier + 1, 0, HoursTillFreeGift.Length - 1);

		// If at the cap and a week has passed then reset tier back to 1
		if (Instance.FreeGiftWaitTier == HoursTillFreeGift.Length - 1 && (System.DateTime.UtcNow - Instance.TimeSinceFreeGiftTierCapped) >= timeTilResetFreeGiftWaitTier)
			Instance.FreeGiftWaitTier = 1;

		Instance.TimeSinceLastFreeGift = System.DateTime.UtcNow;

		SaveLoadManager.Save ();
	}


	/// <summary>
	/// Weights sum to 1: 55% 50 coins, 40% 100 coins, 5% 200 coins.
	/// </summary>
	public static GiftItem GetItemForFreeGift()
	{
		Dictionary<GiftItem, float> table = new Dictionary<GiftItem, float> 
		{ 
			{ GiftItem.Coin50, 0.55f}, 
			{ GiftItem.Coin100, 0.4f}, 
			{ GiftItem.Coin200, 0.05f},
		};

		return Utilities.GetWeightedRandomItem(table);
	}


	/// <summary>
	/// A category with nothing left gets weight 0, so hats win 60/40 when both remain and the other
	/// category always wins when one is exhausted.
	/// </summary>
	public static GiftItem GetItemForWinAPrizeGift()
	{
		bool anyHats = GiftAvailability.AnyHatsRemaining ();
		bool anyPerks = GiftAvailability.AnyPerksRemaining ();

		Dictionary<GiftItem, float> table = new Dictionary<GiftItem, float> 
		{ 
			{ GiftItem.Hat, anyHats ? 0.6f : 0f}, 
			{ GiftItem.Perk, anyPerks ? 0.4f : 0f}
		};

		return Utilities.GetWeightedRandomItem<GiftItem> (table);
	}


	/// <summary>
	/// Coins split 75/25 between 100 and 200; otherwise the same hat/perk weighting as the
	/// win-a-prize table.
	/// </summary>
	public static GiftItem GetItemForEarnResults(bool _earnCoins)
	{
		if (_earnCoins)
		{
			Dictionary<GiftItem, float> table = new Dictionary<GiftItem, float> 
			{ 
				{ GiftItem.Coin100, 0.75f}, 
				{ GiftItem.Coin200, 0.25f}
			};

			return Utilities.GetWeightedRandomItem (table);
		}

		bool anyHats = GiftAvailability.AnyHatsRemaining ();
		bool anyPerks = GiftAvailability.AnyPerksRemaining ();

		Dictionary<GiftItem, float> _table = new Dictionary<GiftItem, float>
		{
			{ GiftItem.Hat, anyHats ? 0.6f : 0f}, 
			{ GiftItem.Perk, anyPerks ? 0.4f : 0f},
		};

		return Utilities.GetWeightedRandomItem (_table);
	}


	public static GiftItem GetItemForEarnStation()
	{
		Dictionary<GiftItem, float> table = new Dictionary<GiftItem, float> 
		{ 
			{ GiftItem.Coin100, 0.75f}, 
			{ GiftItem.Coin200, 0.25f}
		};

		return Utilities.GetWeightedRandomItem (table);
	}


	/// <summary>
	/// Gives a hat whenever any remain, otherwise 200 coins; the perk and 100-coin entries always
	/// weigh 0.
	/// </summary>
	public static GiftItem GetItemForDebug()
	{
		bool anyHats = GiftAvailability.AnyHatsRemaining ();
		bool anyPerks = GiftAvailability.AnyPerksRemaining ();

		Dictionary<GiftItem, float> table = new Dictionary<GiftItem, float> 
		{ 
			{ GiftItem.Coin100, 0f}, 
			{ GiftItem.Coin200, anyHats ? 0f : 1f}, 
			{ GiftItem.Hat, anyHats ? 1f : 0f},
			{ GiftItem.Perk, anyPerks ? 0f : 0f}
		};

		return Utilities.GetWeightedRandomItem (table);
	}
}
