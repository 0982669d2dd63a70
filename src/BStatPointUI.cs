/*
 * Shows how many stat points the current character has to spend. It refreshes on character change
 * and after a point is spent, since both events call onCharacterChange. When a character is
 * unlocked, it also fades in the parent CanvasGroup.
 */
using UnityEngine;

using TMPro;
using DG.Tweening;

public class BStatPointUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI statPoint;

	private void Awake()
	{
		BCharacterSelectUI.HandlePreCharacterChange += onCharacterChange;
		BUpgradeConfirmOverlay.HandleStatPointSpent += onCharacterChange;
		BMonitorFocus.HandleCharacterUnlocked += onCharacterUnlocked;
	}

	private void OnDestroy()
	{
		BCharacterSelectUI.HandlePreCharacterChange -= onCharacterChange;
		BUpgradeConfirmOverlay.HandleStatPointSpent -= onCharacterChange;
		BMonitorFocus.HandleCharacterUnlocked -= onCharacterUnlocked;
	}

	private void onCharacterUnlocked(Character _character)
	{
		// Fades in the parent CanvasGroup, which may be hidden for locked characters, then shows
		// the count.
		statPoint.transform.parent.GetComponent<CanvasGroup>().DOFade(1, 0.2f);
		statPoint.text = string.Format("Stat Points To Spend: <color=#68FC99FF><b>{0}", BCharacterSelectUI.CurrentAcquiredStat.StatPoints);
	}

	private void onCharacterChange()
	{
		// Locked characters, or zero points, hide the text; otherwise it fades in over 0.2
		// seconds.
		if (!PlayerManager.IsCharacterUnlocked(BCharacterSelectUI.CurrentCharacter) || BCharacterSelectUI.CurrentAcquiredStat.StatPoints <= 0)
		{
			// Any running fade is killed first. The zero-length fade is then killed with
			// completion, so alpha is set to 0 at once.
			statPoint.DOKill(false);
			statPoint.DOFade(0, 0).Kill(true);
		}
		else
		{
			statPoint.DOFade(1, 0.2f);
		}
		statPoint.text = string.Format("Stat Points To Spend: <color=#68FC99FF><b>{0}", BCharacterSelectUI.CurrentAcquiredStat.StatPoints);
	}
} 
