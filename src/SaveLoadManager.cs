/*
 * Saves and restores lasting game state by copying singletons and static flags into one snapshot
 * object, serializing it with BinaryFormatter and encoding it as Base64. The text is split into
 * 100-character PlayerPrefs entries plus a count key. Load joins the entries, decodes them and
 * writes each field back to its static owner, putting fresh objects in place of null ones. With no
 * save present, defaults are written and then loaded; a save that fails to read goes through the
 * same default path after its raw text is copied aside.
 */
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[System.Serializable]
public class SaveLoadManager
{
	#region Static Fields
	/// <summary>
	/// Set during Save and while Load applies data; a Save arriving meanwhile returns without
	/// writing anything.
	/// </summary>
	private static bool saveLoadBlocked = false;

	const int chunkSize = 100; //this is the limit per value for the machine particularly the 6
	const string prefixKey = "chunk_{0}";
	const string lengthKey = "length";
	const string unreadableKey = "unreadableSave";

	private static string filePath
	{
		get { return Application.persistentDataPath + "/savedgame.dat"; }
	}
	#endregion

	#region Member Fields
	/// <summary>
	/// These fields make up the serialized snapshot. A default snapshot leaves player and
	/// giftSpawner null, so Load builds fresh ones, while the mute initializers capture the current
	/// audio settings.
	/// </summary>
	private PlayerManager player;
    private AdManager adManager;
    private GiftSpawner giftSpawner;
    private TutorialChunkData tutorialData;
    private bool inTutorial = true;
    private bool seenShopTutorial;
    private bool muteSfx = BAudioManager.SfxMuted;
    private bool muteMusic = BAudioManager.MusicMuted;
    private bool hasSeenAgreement;
    private bool invisibleButton;
    private bool survivedForest;
    private bool survivedBeach;
    private bool survivedJunkyard;
    private bool hasLoopedTwiceIn1Run;
    private bool hasRerolledOnce;
    private bool canWarpToBeach;
    private bool canWarpToJunkyard;
	#endregion

	#region Constructor
	/// <summary>
	/// Private, so snapshots are built only inside Save and SaveDefaultValues.
	/// </summary>
	private SaveLoadManager()
	{
        adManager = new AdManager();
        tutorialData = new TutorialChunkData();
	}
	#endregion

	#region Static Functions
	private static void playerPresSave(BinaryFormatter binFormatter, SaveLoadManager data)
	{
		byte[] byteData = Utilities.ObjectToByteArray(data, binFormatter);
		string target = System.Convert.ToBase64String(byteData);
		// A Base64 length of 250 gives ceil(2.5) = 3 chunks covering characters 0-100, 100-200 and
		// 200-250. The float division is needed because integer division would truncate to 2 and
		// lose the tail.
		int length = target.Length;

		int totalLengthInChunks = Mathf.CeilToInt(length / (float)chunkSize);

		// Stores the chunk count, not the character count; chunks from a longer earlier save stay
		// behind but are never read past this count.
		PlayerPrefs.SetInt(lengthKey, totalLengthInChunks);

		for (int i = 0; i < totalLengthInChunks; ++i)
		{
			int thisChunkStart = i * chunkSize;
			int thisChunkEnds = thisChunkStart + chunkSize > length ? length : thisChunkStart + chunkSize;
			string thisChunk = target.Substring(i * chunkSize, thisChunkEnds - thisChunkStart);
			PlayerPrefs.SetString(string.Format(prefixKey, i), thisChunk);
		}

		// Writes the PlayerPrefs changes to storage.
		PlayerPrefs.Save();
	}

	public static void Save()
	{
		if (saveLoadBlocked) return;
		saveLoadBlocked = true;
		BinaryFormatter bf = new BinaryFormatter();

		SaveLoadManager data = new SaveLoadManager();
        data.player = PlayerManager.Instance;
        data.adManager = AdManager.Instance;
        data.giftSpawner = GiftSpawner.Instance;
        data.tutorialData = TutorialChunkData.Instance;
        data.inTutorial = BTutorialManager.InTutorial;
        data.seenShopTutorial = BShopHandler.SeenShopTutorial;
        data.muteMusic = BAudioManager.MusicMuted;
        data.muteSfx = BAudioManager.SfxMuted;
        data.hasSeenAgreement = BTitleScene.HasSeenAgreement;
        data.invisibleButton = BTouchInputManager.InvisbleButtons;
        data.survivedForest = BGameCenterManager.SurvivedForest;
        data.survivedBeach = BGameCenterManager.SurvivedBeach;
        data.survivedJunkyard = BGameCenterManager.SurvivedJunkyard;
        data.hasLoopedTwiceIn1Run = BGameCenterManager.HasLoopedTwiceIn1Run;
        data.hasRerolledOnce = BGameCenterManager.HasRerolledOnce;
        data.canWarpToBeach = BLevelProgress.CanWarpToBeach;
        data.canWarpToJunkyard = BLevelProgress.CanWarpToJunkyard;

		playerPresSave(bf, data);

		saveLoadBlocked = false;
	}

	public static void SaveDefaultValues()
	{
		BinaryFormatter bf = new BinaryFormatter();

		SaveLoadManager data = new SaveLoadManager();
        // Deletes every PlayerPrefs key, old chunks included, before writing the default snapshot.
        // Load then applies it, so the static state matches the defaults.
        PlayerPrefs.DeleteAll();
		playerPresSave(bf, data);
        Load();
    }

	private static SaveLoadManager playerPrefsLoad(BinaryFormatter binFormatter)
	{
		SaveLoadManager retrievedData = null;
		// With no count key there is no save, so the result is null and Load falls through to the
		// defaults.
		if (PlayerPrefs.HasKey(lengthKey))
		{
			byte[] byteData = System.Convert.FromBase64String(playerPrefsString());
			retrievedData = Utilities.ByteArrayToObject<SaveLoadManager>(byteData, binFormatter);
		}

		return retrievedData;
	}

	/// <summary>
	/// The saved chunks joined back into one string.
	/// </summary>
	private static string playerPrefsString()
	{
		// A missing count reads as 0 and gives an empty string.
		int length = PlayerPrefs.GetInt(lengthKey);
		System.Text.StringBuilder targetString = new System.Text.StringBuilder();
		for (int i = 0; i < length; ++i)
		{
			targetString.Append(PlayerPrefs.GetString(string.Format(prefixKey, i)));
		}
		return targetString.ToString();
	}

    public static void Load()
    {

        try
        {
            BinaryFormatter bf = new BinaryFormatter();
            SaveLoadManager retreivedData = playerPrefsLoad(bf);
            if (retreivedData != null)
            {
                // Checked only after decoding. When blocked, it returns without applying anything
                // and without writing defaults.
                if (saveLoadBlocked) return;
                saveLoadBlocked = true;
                // Each singleton is left non-null, whether it is restored or newly built.
                if (retreivedData.player != null)
                    PlayerManager.Instance = retreivedData.player;
                else
                    PlayerManager.Instance = new PlayerManager();

                if (retreivedData.adManager != null)
                {
                    AdManager.Instance = retreivedData.adManager;
                }
                else
                {
                    AdManager.Instance = new AdManager();
                }

                if (retreivedData.giftSpawner != null)
                {
                    GiftSpawner.Instance = retreivedData.giftSpawner;
                }
                else
                {
                    GiftSpawner.Instance = new GiftSpawner();
                }

                if (retreivedData.tutorialData != null)
                    TutorialChunkData.Instance = retreivedData.tutorialData;
                else
                    TutorialChunkData.Instance = new TutorialChunkData();

                BTutorialManager.InTutorial = retreivedData.inTutorial;
                BShopHandler.SeenShopTutorial = retreivedData.seenShopTutorial;
                BAudioManager.MusicMuted = retreivedData.muteMusic;
                BAudioManager.SfxMuted = retreivedData.muteSfx;
                BTitleScene.HasSeenAgreement = retreivedData.hasSeenAgreement;
                BTouchInputManager.InvisbleButtons = retreivedData.invisibleButton;
                BGameCenterManager.SurvivedForest = retreivedData.survivedForest;
                BGameCenterManager.SurvivedBeach = retreivedData.survivedBeach;
                BGameCenterManager.SurvivedJunkyard = retreivedData.survivedJunkyard;
                BGameCenterManager.HasLoopedTwiceIn1Run = retreivedData.hasLoopedTwiceIn1Run;
                BGameCenterManager.HasRerolledOnce = retreivedData.hasRerolledOnce;
                BLevelProgress.CanWarpToBeach = retreivedData.canWarpToBeach;
                BLevelProgress.CanWarpToJunkyard = retreivedData.canWarpToJunkyard;

                saveLoadBlocked = false;
                return;//return here because we don't want to call the load default
            }
        }
        catch (System.Exception e)
        {
            //a save that can't be read is kept aside under its own key before the defaults replace it, so the progress isn't lost
            Debug.LogException(e);
            // Must read the chunks before SaveDefaultValues runs DeleteAll, and must set the key
            // afterward, or the copy would be deleted with everything else.
            string unreadable = playerPrefsString();
            SaveDefaultValues();
            PlayerPrefs.SetString(unreadableKey, unreadable);
            PlayerPrefs.Save();
            return;
        }

        // Reached only when no count key exists.
        SaveDefaultValues();
	}
	#endregion
}
