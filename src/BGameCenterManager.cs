/*
 * Holds achievement flags and sends achievement progress. Each Check method passes a count from
 * PlayerManager as the step progress for one achievement id. The boot-up routine reports each set
 * flag as one step, then runs every Check method. ReportProgress, ReportScore and
 * AuthenticateGCUser have empty bodies here, so these calls send nothing.
 */
using UnityEngine;

public class BGameCenterManager : MonoBehaviour {

	/// <summary>
	/// Static flags read by the boot-up report; they are set from outside this class.
	/// </summary>
	public static bool SurvivedForest;
	public static bool SurvivedBeach;
	public static bool SurvivedJunkyard;
	public static bool HasLoopedTwiceIn1Run;
	public static bool HasRerolledOnce;

	public static void AuthenticateGCUser() {
	}

	/// <summary>
	/// Flags report a single step, while the Check calls report totals.
	/// </summary>
	static void sendAchievementProgressOnBootUp() {
		if (SurvivedForest) {
			ReportProgress(GameCenterConstants.ACH_SURVIVED_FOREST, 1);
		}

		if (SurvivedBeach) {
			ReportProgress(GameCenterConstants.ACH_SURVIVED_BEACH, 1);
		}

		if (SurvivedJunkyard) {
			ReportProgress(GameCenterConstants.ACH_SURVIVED_JUNKYARD, 1);
		}

		if (HasLoopedTwiceIn1Run) {
			ReportProgress(GameCenterConstants.ACH_LOOPED_2X, 1);
		}

		if (HasRerolledOnce) {
			ReportProgress(GameCenterConstants.ACH_REROLL, 1);
		}

		CheckAllCharacters();
		CheckAllUpgraded();
		CheckAllOutfits();
		CheckAllPerks();
		CheckAllHats();
		CheckAllGear();
	}

	public static void ReportScore() {
	}

	public static void ReportProgress(string _achid, int _progressInSteps) {
	}

	public static void CheckAllCharacters() {
		ReportProgress(GameCenterConstants.ACH_ALL_CHARS, PlayerManager.TotalUnlockedCharacters());
	}

	public static void CheckAllUpgraded() {
		ReportProgress(GameCenterConstants.ACH_ALL_UPGRADED, PlayerManager.TotalUpgradedStats());
	}

	public static void CheckAllOutfits() {
		ReportProgress(GameCenterConstants.ACH_ALL_OUTFITS, PlayerManager.TotalUnlockedSkins());
	}

	public static void CheckAllHats() {
		ReportProgress(GameCenterConstants.ACH_ALL_HATS, PlayerManager.TotalUnlockedHats());
	}

	public static void CheckAllPerks() {
		ReportProgress(GameCenterConstants.ACH_ALL_PERKS, PlayerManager.TotalUnlockedPerks());
	}

	public static void CheckAllGear() {
		ReportProgress(GameCenterConstants.ACH_ALL_GEAR, PlayerManager.TotalUnlockedGear());
	}
}
