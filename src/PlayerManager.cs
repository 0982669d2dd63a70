/*
 * Keeps the player's lasting progress, such as per-character stats, unlock bitsets, equipped
 * items, coins and best score, in one serializable Instance that the save code writes out and
 * replaces on load. The static members all read and write through Instance, so swapping it
 * switches every value at once. Run-only state lives in static fields, which binary serialization
 * skips: the current score, equipped perks and stat references, and Reset clears them. Score, coin
 * and equipment changes call static delegates before the stored value changes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

[Serializable]
public class PlayerManager
{
    #region Private Variables + Properties
    /// <summary>
    /// One stats object per character, handed out by the Character indexer below.
    /// </summary>
    private AcquiredStats grizzStats = new AcquiredStats();
    private AcquiredStats iceStats = new AcquiredStats();
    private AcquiredStats pandaStats = new AcquiredStats();
    private AcquiredStats gumballStats = new AcquiredStats();
    private AcquiredStats darwinStats = new AcquiredStats();
    private AcquiredStats anaisStats = new AcquiredStats();
    private AcquiredStats pennyStats = new AcquiredStats();
    private AcquiredStats fourarmsStats = new AcquiredStats();
    private AcquiredStats heatblastStats = new AcquiredStats();
    private AcquiredStats xlr8Stats = new AcquiredStats();
    private AcquiredStats shockrockStats = new AcquiredStats();

    /// <summary>
    /// Bit i is read through GetIndex of a Character; the constructor sets bit 0 only.
    /// </summary>
    private BitArray unlockedCharacters;
    private Character currentCharacter;

	/// <summary>
	/// Each character's bitset has one bit more than its outfit count: bit 0 is the default skin,
	/// and skin index k stands for outfit k - 1.
	/// </summary>
	private Dictionary<Character, BitArray> unlockedSkins;
	private Dictionary<Character, int> equippedSkin;

    private BitArray unlockedGears;
    /// <summary>
    /// Remaining uses per gear, all 0 at construction until UnlockGear, ReinforceGear or RepairGear
    /// fills them.
    /// </summary>
    private int[] gearStrengths;
    private Gear equippedGear;
    /// <summary>
    /// A reinforced gear keeps its strength in DecrementCurrentGearUse; bit 0 starts set.
    /// </summary>
    private BitArray reinforcedGears;

	private BitArray unlockedPerks;
	/// <summary>
	/// Static, so it is never saved with Instance and lasts only until Reset clears it.
	/// </summary>
	private static HashSet<Perk> equippedPerks = new HashSet<Perk>();

    private BitArray unlockedHats;
    private Hat equippedHat;

    private uint coinCount;
    private static float currentScore;
    private float bestScore;
    #endregion

    #region Public Variables + Properties
    /// <summary>
    /// SaveLoadManager.Load assigns a deserialized or fresh object here.
    /// </summary>
    public static PlayerManager Instance = new PlayerManager();
    #endregion

    #region Static Variables
    public static BaseStats CurrentBaseStat;
    public static AcquiredStats CurrentAcquiredStat;
    public static BPlayerAgent PlayerHandle;
    public static UnityEngine.GameObject DecoyHandle;
    public static int PlayerHealthProxy = -1;

    /// <summary>
    /// The handler receives the old and new values truncated to int (1234.9 becomes 1234) and runs
    /// before the new value is stored.
    /// </summary>
    public static float BestScore
    {
        get { return Instance.bestScore; }
        set
        {
            if (HandleBestScoreChange != null)
            {
                HandleBestScoreChange((int)BestScore, (int)value);
            }

            Instance.bestScore = value;
        }
    }

    public static float CurrentScore
    {
        get { return currentScore; }
        // Changed only through increaseScoreByAmouont and Reset, so every change reaches
        // HandleScoreChange with the old and new values.
        private set
        {
            if (HandleScoreChange != null)
            {
                HandleScoreChange((int)currentScore, (int)value);
            }
            currentScore = value;
        }
    }

    public static void IncreaseScoreForEnemyDamage()
    {
        // 20 points per hit, or 40 while a combo is active.
        float amount = 20f * (BComboMeter.InCombo ? 2f : 1f);
        increaseScoreByAmouont(amount);
    }

    public static void IncreaseScoreForEnemyKill()
    {
        // 150 points per kill, or 300 in a combo.
        float amount = 150f * (BComboMeter.InCombo ? 2f : 1f);
        increaseScoreByAmouont(amount);
    }

    public static void IncreaseScoreProgression(float _progress)
    {
        // 10 points per unit of progress, so 0.5 gives 5.
        float amount = 10f * _progress;
        increaseScoreByAmouont(amount);
    }

    private static void increaseScoreByAmouont(float _amount)
    {
        CurrentScore += _amount;
    }
	
	public static uint CoinCount
	{
		get { return Instance.coinCount; }
		// The handler runs before the store, so it sees the new value as its argument while
		// CoinCount still returns the old one.
		set
		{
			if(PlayerManager.HandleCoinChange!= null)
			{
				PlayerManager.HandleCoinChange(value);
			}
			Instance.coinCount = value;
		}
	}
    #endregion

    #region Public Static Functions

    //Reset Everything. Reset in this context means set stat configs to Base, Score to 0, Perks & Health & Flags
    public static void Reset()
    {
        // Only run state is cleared; unlocks, coins and best score stay. Setting the score through
        // its setter fires HandleScoreChange with (old, 0).
        CurrentBaseStat = null;
        CurrentAcquiredStat = null;
        CurrentScore = 0f;
        PlayerHealthProxy = -1;
        equippedPerks.Clear();

		//reset player flags
		BPlayerAgent.InFinalBurn = false;
		BPlayerAgent.DoneHaloOnce = false;
		BPlayerAgent.DoneFinalBurnOnce = false;
		
		//Reset Secret Room variables.
		SecretRoomManager.InSecretRoom = false;
		SecretRoomManager.SeenGearThisRun = false;
        
        //Reset combo
        BComboMeter.Reset();

        AdManager.HasSeenReviveThisRound = false;
    }
    #endregion

    #region Delegate
    public delegate void OnScoreChange(int _from, int _to);
    public delegate void OnCoinChange(uint _value);
    public delegate void OnEquipmentChange();
    #endregion

    #region Delegate Variables
    public static OnScoreChange HandleScoreChange;
	public static OnScoreChange HandleBestScoreChange;
	public static OnCoinChange HandleCoinChange;
    public static OnEquipmentChange HandleEquipmentChange;
    #endregion


    #region Constructor
    public PlayerManager()
    {
        // Every unlock bitset is sized from the count of enum values, so GetIndex results must
        // stay below that count.
        int totalCharacters = Enumerable.Count(Utilities.GetValues<Character>());
        unlockedCharacters = new BitArray(totalCharacters, false);
        // The character at bit 0 is available from the start.
        unlockedCharacters[0] = true;

        unlockedSkins = new Dictionary<Character, BitArray>();
		equippedSkin = new Dictionary<Character, int>();
        foreach (Character enumVal in Utilities.GetValues<Character>())
        {
            // A character with 3 outfits gets 4 bits, with bit 0 set as the default and the
            // equipped index starting at 0.
            unlockedSkins.Add(enumVal, new BitArray(ShopItemInventory.GetOutfitsForCharacter(enumVal).Length + 1, false));
            unlockedSkins[enumVal].Set(0, true);
			equippedSkin.Add(enumVal, 0);
        }

        int totalGears = Enumerable.Count(Utilities.GetValues<Gear>());
        unlockedGears = new BitArray(totalGears, false);
        // Gear bit 0 starts unlocked and reinforced, but its strength stays 0 because nothing here
        // repairs it.
        unlockedGears.Set(0, true);
        gearStrengths = new int[totalGears];
        reinforcedGears = new BitArray(totalGears, false);
        reinforcedGears.Set(0, true);

		int totalPerks = Enumerable.Count(Utilities.GetValues<Perk>());
		// No perk starts unlocked.
		unlockedPerks = new BitArray(totalPerks, false);

        int totalHats = Enumerable.Count(Utilities.GetValues<Hat>());
        unlockedHats = new BitArray(totalHats, false);
        // Hat bit 0 starts unlocked.
        unlockedHats.Set(0, true);
    }


    #endregion

    #region Character Specific
    public AcquiredStats GrizzStats { get { return grizzStats; } }
    public AcquiredStats IceStats { get { return iceStats; } }
    public AcquiredStats PandaStats { get { return pandaStats; } }
    public AcquiredStats GumballStats { get { return gumballStats; } }
    public AcquiredStats DarwinStats { get { return darwinStats; } }
    public AcquiredStats AnaisStats { get { return anaisStats; } }
    public AcquiredStats PennyStats { get { return pennyStats; } }
    public AcquiredStats FourArmsStats { get { return fourarmsStats; } }
    public AcquiredStats HeatblastStats { get { return heatblastStats; } }
    public AcquiredStats XLR8Stats { get { return xlr8Stats; } }
    public AcquiredStats ShockRockStats { get { return shockrockStats; } }
    /// <summary>
    /// Any value outside the listed cases throws ArgumentOutOfRangeException.
    /// </summary>
    public AcquiredStats this[Character _char]
    {
        get
        {
            switch (_char)
            {
                case Character.Grizz:
                    return grizzStats;
                case Character.IceBear:
                    return iceStats;
                case Character.Panda:
                    return pandaStats;
                case Character.Gumball:
                    return gumballStats;
                case Character.Darwin:
                    return darwinStats;
                case Character.Anais:
                    return anaisStats;
                case Character.Penny:
                    return pennyStats;
                case Character.FourArms:
                    return fourarmsStats;
                case Character.Heatblast:
                    return heatblastStats;
                case Character.XLR8:
                    return xlr8Stats;
                case Character.ShockRock:
                    return shockrockStats;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public static bool IsCharacterUnlocked(Character _char)
    {
        return Instance.unlockedCharacters.Get(_char.GetIndex());
    }

    /// <summary>
    /// Unlike the gear, hat and skin totals, this counts bit 0 too, so the starting character is
    /// included.
    /// </summary>
    public static int TotalUnlockedCharacters()
    {
        int count = 0;
        for(int i=0;i<Instance.unlockedCharacters.Length;++i)
        {
            if(Instance.unlockedCharacters.Get(i))
            {
                ++count;
            }
        }
        return count;
    }

    /// <summary>
    /// Bit i is turned back into a character with GetEnum, and each stat type found maxed adds one;
    /// two unlocked characters with one maxed stat each give 2.
    /// </summary>
    public static int TotalUpgradedStats()
    {
        StatType[] enumValues = Utilities.GetValues<StatType>().ToArray();
        int count = 0;
        for(int i = 0; i < Instance.unlockedCharacters.Length; ++i)
        {
            if(Instance.unlockedCharacters.Get(i))
            {
                Character character = Utilities.GetEnum<Character>(i);
                AcquiredStats stats = Instance[character];
                int statCount = enumValues.Length;
                for(int j = 0; j < statCount; ++j)
                {
                    if(stats.IsStatMaxed(enumValues[j]))
                        ++count;
                }
            }
        }
        return count;
    }

    public static void UnlockCharacter(Character _char)
    {
        Instance.unlockedCharacters.Set(_char.GetIndex(), true);
    }

    public static void SetActiveCharacter(Character _char)
    {
        Instance.currentCharacter = _char;
    }

    public static Character ActiveCharacter
    {
        get{ return Instance.currentCharacter; }
    }

    public static bool IsCharacterActive(Character _char)
    {
        return ActiveCharacter == _char;
    }
	#endregion

	#region Cosmetics Management
	public static bool IsSkinUnlocked(Character _char, int _index)
	{
		return Instance.unlockedSkins[_char].Get(_index);
	}

    /// <summary>
    /// Only unlocked characters contribute, and their default skins are not counted.
    /// </summary>
    public static int TotalUnlockedSkins()
    {
        int count = 0;
        foreach(KeyValuePair<Character, BitArray> kvp in Instance.unlockedSkins)
        {
            if(IsCharacterUnlocked(kvp.Key))
            {
                count += getNumberOfUnlockedSkinsForCharacter(kvp.Value);
            }
        }

        return count;
    }

    private static int getNumberOfUnlockedSkinsForCharacter(BitArray _unlockedSkins)
    {
        int result = 0;
        // Starting at 1 leaves out the default skin.
        for (int j = 1; j < _unlockedSkins.Length; ++j)
        {
            if (_unlockedSkins.Get(j))
            {
                ++result;
            }
        }

        return result;
    }

	public static void UnlockSkin(Character _char, int _index)
	{
		Instance.unlockedSkins[_char].Set(_index, true);
	}

    /// <summary>
    /// Rebuilds every entry with all bits set, default included; equipped skins are left as they
    /// were.
    /// </summary>
    public static void UnlockAllSkins()
    {
        Instance.unlockedSkins.Clear();
        Character[] characters = Utilities.GetValues<Character>().ToArray();
        for(int i=0;i<characters.Length;++i)
        {
            Instance.unlockedSkins.Add(characters[i], new BitArray(ShopItemInventory.GetOutfitsForCharacter(characters[i]).Length + 1, true));
        }
    }

	public static bool IsSkinEquipped(Character _char, int _index)
	{
		return Instance.equippedSkin[_char] == _index;
	}

	/// <summary>
	/// Stores any index without checking unlockedSkins, and fires the equipment handler on every
	/// call, even when the index is unchanged.
	/// </summary>
	public static void EquipSkin(Character _char, int _index)
	{
		Instance.equippedSkin[_char] = _index;
        if(HandleEquipmentChange != null)
        {
            HandleEquipmentChange();
        }
	}

	public static int CurrentEquippedSkin(Character _char)
	{
		return Instance.equippedSkin[_char];
	}
    
    public static string CurrentEquippedSkinName(Character _char)
    {
        // Index 0 is the default skin with no outfit entry, so it gives an empty string; index 2
        // reads outfit [1].
        int index = CurrentEquippedSkin(_char) - 1;
        if (index >= 0)
            return ShopItemInventory.GetOutfitsForCharacter(_char)[index].Name;
        else
            return string.Empty;
    }
	#endregion

	#region Gear Management
	public static bool IsGearUnlocked(Gear _gear)
	{
		return Instance.unlockedGears.Get(_gear.GetIndex());
	}

    public static int TotalUnlockedGear()
    {
        int count = 0;
        // Bit 0 is not counted.
        for(int j=1;j<Instance.unlockedGears.Length;++j)
        {
            if(Instance.unlockedGears.Get(j))
            {
                ++count;
            }
        }

        return count;
    }

	public static void UnlockGear(Gear _gear)
	{
		// Unlocking also refills strength to the design value, except for Gear.None.
		Instance.unlockedGears.Set(_gear.GetIndex(), true);
        if(_gear != Gear.None)
        {
            RepairGear(_gear);
        }
	}

	public static bool IsGearEquipped(Gear _gear)
	{
		return Instance.equippedGear == _gear;
	}

	public static void EquipGear(Gear _gear)
	{
		// Locked gear is ignored, with no change and no handler call.
		if (IsGearUnlocked(_gear))
		{
			Instance.equippedGear = _gear;
            if(HandleEquipmentChange != null)
            {
                HandleEquipmentChange();
            }
		}
	}
    public static Gear CurrentEquippedGear()
    {
        return Instance.equippedGear;
    }

	public static bool CanUseGear(Gear _gear)
	{
        // Equipping the PawnShop perk makes every gear unusable here; GearCheckForPawnShop below
        // applies the same test without the perk condition.
        if (!IsPerkEquipped(Perk.PawnShop) && IsGearEquipped(_gear) && GearStrength(_gear) > 0)
        {
            return true;
        }
            return false;
    }
    public static bool GearCheckForPawnShop(Gear _gear)
    {
        if (IsGearEquipped(_gear) && GearStrength(_gear) > 0)
        {
           return true;
        }
        return false;
    }

    /// <summary>
    /// Returns -1 for locked gear, so every "&gt; 0" test fails for it.
    /// </summary>
    public static int GearStrength(Gear _gear)
    {
        if (IsGearUnlocked(_gear))
        {
            return Instance.gearStrengths[_gear.GetIndex()];
        }
        return -1;
    }

    /// <summary>
    /// Trace: strength 1 and not reinforced drops to 0, the second check fails, and Gear.None is
    /// equipped. A reinforced gear keeps its strength and stays equipped. While PawnShop is
    /// equipped, nothing is decremented and the gear is unequipped.
    /// </summary>
    public static void DecrementCurrentGearUse()
	{
		if (Instance.equippedGear != Gear.None)
		{
			Gear currGear = Instance.equippedGear;
            if (CanUseGear(currGear) && !IsGearReinforced(currGear))
            {
                --Instance.gearStrengths[currGear.GetIndex()];
            }

		    // Re-evaluated after the decrement, so the use that empties the gear also unequips it.
		    if (!CanUseGear(currGear))
            {
                EquipGear(Gear.None);
            }
        }
	}

    public static void RepairGear(Gear _gear)
    {
        // The full value comes from DesignValues for that gear.
        Instance.gearStrengths[_gear.GetIndex()] = DesignValues.Gears.Strengths[_gear];
    }

    public static void ReinforceGear(Gear _gear)
    {
        Instance.reinforcedGears.Set(_gear.GetIndex(), true);
        if(_gear != Gear.None)
        {
            RepairGear(_gear);
        }
    }

    public static bool IsGearReinforced(Gear _gear)
    {
        return Instance.reinforcedGears.Get(_gear.GetIndex());
    }

    /// <summary>
    /// Bit 0 is included in this check.
    /// </summary>
    public static bool AllGearsUnlocked()
    {
        for(int i=0;i<Instance.unlockedGears.Length;++i)
        {
            if(!Instance.unlockedGears.Get(i))
                return false;
        }
        return true;
    }
	#endregion

	#region Perk Management
	public static bool IsPerkUnlocked(Perk _perk)
	{
		return Instance.unlockedPerks.Get(_perk.GetIndex());
	}
    public static int TotalUnlockedPerks()
    {
        int count = 0;
        // Bit 0 is counted here, since no perk is unlocked by default.
        for(int i=0;i<Instance.unlockedPerks.Length;++i)
        {
            if(Instance.unlockedPerks.Get(i))
            {
                ++count;
            }
        }
        return count;
    }
	public static void UnlockPerk(Perk _perk)
	{
		Instance.unlockedPerks.Set(_perk.GetIndex(), true);
	}

	public static bool IsPerkEquipped(Perk _perk)
	{
		return equippedPerks.Contains(_perk);
	}

	public static void EquipPerk(Perk _perk)
	{
		// The one-time effect runs only on a perk's first equip in a run, because Reset empties
		// the set.
		if (!IsPerkEquipped(_perk))
		{
			equippedPerks.Add(_perk);
			PerkHelper.DoOneTimePerkEffect(_perk);
		}
	}

	public static Perk[] GetPerkChoices()
	{
		//get all possible perks
		Perk[] enumValues = Utilities.GetValues<Perk>().ToArray();

		//set of perks that can be returned
		HashSet<Perk> allPerks = new HashSet<Perk>();

		for (int i = 0; i < enumValues.Length; ++i)
		{
            Perk perk = enumValues[i];

			//if the perk is unlocked and not already equipped, add it to the temp set
			if(Instance.unlockedPerks.Get(i) && !equippedPerks.Contains(perk))
			{
                // PawnShop is offered only when usable gear is equipped, since equipping it makes
                // that gear unusable.
                if(perk == Perk.PawnShop && (Instance.equippedGear == Gear.None || !CanUseGear(Instance.equippedGear)))
                {
                    continue;
                }
				allPerks.Add(perk);
			}
		}

		//have to check this in the off chance that the user has already chosen 4 perks
        int count = UnityEngine.Mathf.Min(3, allPerks.Count);

		//return arr that we can send to the gui
		Perk[] result = new Perk[count];

		//Assign each perk in result to a perk chosen at random, but only add each result once
		for (int i = 0; i < count; ++i)
		{
			int numPerks = allPerks.Count;
			// Random.Range with int arguments excludes the upper bound, giving 0 to numPerks - 1.
			// Removing each pick prevents repeats, so 5 candidates yield 3 distinct perks and 2
			// candidates yield both.
			Perk currPerk = allPerks.ElementAt(UnityEngine.Random.Range(0, numPerks));
			allPerks.Remove(currPerk);
			result[i] = currPerk;
		}

		return result;
	}

    /// <summary>
    /// Uses the same filter as GetPerkChoices, without the cap of 3; the PawnShop exclusion applies
    /// only when the flag is true.
    /// </summary>
    public static int GetNumberOfUnusedPerks(bool _doPawnShopCheck = false)
    {
        Perk[] enumValues = Utilities.GetValues<Perk>().ToArray();

        int count = 0;
        for(int i=0;i<enumValues.Length;++i)
        {
            if (IsPerkUnlocked(enumValues[i]) && !IsPerkEquipped(enumValues[i]))
            {
                if (_doPawnShopCheck && enumValues[i] == Perk.PawnShop && (Instance.equippedGear == Gear.None || !CanUseGear(Instance.equippedGear)))
                {
                    continue;
                }
                ++count;
            }
        }

        return count;
    }
	#endregion

    #region Hat Management
    public static bool IsHatUnlocked(Hat _hat)
    {
        return Instance.unlockedHats.Get(_hat.GetIndex());
    }

    public static int TotalUnlockedHats()
    {
        int count = 0;
        // Bit 0 is not counted.
        for(int i=1;i<Instance.unlockedHats.Length;++i)
        {
            if(Instance.unlockedHats.Get(i))
            {
                ++count;
            }
        }
        return count;
    }

    public static void UnlockHat(Hat _hat)
    {
        Instance.unlockedHats.Set(_hat.GetIndex(), true);
    }

    public static bool IsHatEquipped(Hat _hat)
    {
        return Instance.equippedHat == _hat;
    }

    public static void EquipHat(Hat _hat)
    {
        // Locked hats are ignored, as in EquipGear.
        if (IsHatUnlocked(_hat))
        {
            Instance.equippedHat = _hat;

            if (HandleEquipmentChange != null)
            {
                HandleEquipmentChange();
            }
        }
    }

    public static Hat CurrentEquippedHat()
    {
        return Instance.equippedHat;
    }
    #endregion

    #region Unlock Data Access
    /// <summary>
    /// Returns the stored BitArray itself, so changes made to it change the player's unlocks
    /// directly.
    /// </summary>
    public BitArray UnlockedSkinForCharacter(Character _char)
    {
        return unlockedSkins[_char];
    }

    public BitArray UnlockedGears { get { return unlockedGears; } }
    public BitArray ReinforcedGears { get { return reinforcedGears; } }
    public BitArray UnlockedPerks { get { return unlockedPerks; } }
    public BitArray UnlockedHats { get { return unlockedHats; } }
    #endregion
}
