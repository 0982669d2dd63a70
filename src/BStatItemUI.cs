/*
 * Draws a row of pips for one stat of the character shown on the select screen. Each
 * HandlePreCharacterChange event clears the row and rebuilds it in a coroutine. The coroutine lays
 * out the base stats, then three extra slots: acquired, one add button if the character is
 * unlocked, and locked. Clicking the add button opens BUpgradeConfirmOverlay to spend a stat
 * point. On confirm, that slot becomes an acquired pip, the next slot becomes the add button, and
 * the stat is incremented in CurrentAcquiredStat.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using DG.Tweening;

public class BStatItemUI : MonoBehaviour
{
	[SerializeField] private StatType       type;
	[SerializeField] private RectTransform  statParent;
	[SerializeField] private TextMeshProUGUI      label;
	[SerializeField] private StatData       imageData;

	private Coroutine animateRoutine;

	private void Awake()
	{
		// Start only sets the label, so pips appear only after this event first fires.
		BCharacterSelectUI.HandlePreCharacterChange += onCharacterChange;
	}

	private void Start()
	{
		label.text = type.ToString();
	}

	private void OnDestroy()
	{
		BCharacterSelectUI.HandlePreCharacterChange -= onCharacterChange;
	}

	private void onCharacterChange()
	{
		// The previous build is stopped before the children are destroyed, so an earlier coroutine
		// can't keep adding pips to the cleared row.
		Utilities.SafeStopCoroutine(this, ref animateRoutine);

		// Children are destroyed from last to first.
		for (int i = statParent.childCount - 1; i >= 0; i--)
		{
			Transform child = statParent.GetChild(i);

			Destroy(child.gameObject);
		}

		animateRoutine = StartCoroutine(animateInStats(true));
	} 
	
	private IEnumerator animateInStats(bool _animate)
	{
		if (_animate)
		{
			yield return new WaitForSeconds(0.25f);
		}

		// Example: base 2 and acquired 1 gives five items. Indices 0 and 1 are acquired pips; slot
		// 0 is acquired; slot 1 is the add button if the character is unlocked, otherwise locked;
		// slot 2 is locked.
		int baseStatCount  = BCharacterSelectUI.CurrentBaseStat[type];
		int acquiredCount = BCharacterSelectUI.CurrentAcquiredStat[type];

		float fullWidth = statParent.rect.width;
		float fullHeight = statParent.rect.height;

		// Layout starts at minus half the parent's width. Each item is placed by its left edge,
		// and startX advances after every item.
		float startX = -fullWidth / 2;

		// Holds only the three extra slots, indexed by slotIndex, so a click can find and replace
		// the next slot.
		RectTransform[] buttons = new RectTransform[3];
		
		for (int i = 0; i < baseStatCount + 3; i++)
		{
			RectTransform rt = null;

			if (i >= baseStatCount)
			{
				int slotIndex = i - baseStatCount;

				if (slotIndex < acquiredCount)
				{
					createAcquiredAtLocation(startX, out rt);
				}
				else if (PlayerManager.IsCharacterUnlocked(BCharacterSelectUI.CurrentCharacter) && slotIndex == acquiredCount)
				{
					createAddAtLocation(startX, out rt);
				}
				else
				{
					createLockedAtLocation(startX, out rt);
				}

				// Only the add slot, and only for an unlocked character, becomes clickable.
				if (PlayerManager.IsCharacterUnlocked(BCharacterSelectUI.CurrentCharacter) && slotIndex == acquiredCount)
				{
					addSelectable(rt, slotIndex, buttons);
				}

				buttons[slotIndex] = rt;
			}
			else
			{
				createAcquiredAtLocation(startX, out rt);
			}

			// Advancing by 1.2 times the item's width leaves a gap between pips.
			startX += rt.rect.width * 1.2f;

			if (_animate)
			{
				// With animation, each pip gets a scale punch, and the loop waits 0.1 seconds
				// before the next one.
				rt.DOPunchScale(Vector2.one * 1.1f, 0.2f, 10, 1.0f).SetEase(Ease.Linear);

				yield return new WaitForSeconds(0.1f);
			}
		}
	}

	private void createAcquiredAtLocation(float _startX, out RectTransform _rt, bool _adjustWidth = true)
	{
		createImageHelper(imageData.AcquiredPrefab, statParent, _startX, out _rt, _adjustWidth);
	}

	private void createLockedAtLocation(float _startX, out RectTransform _rt, bool _adjustWidth = true)
	{
		createImageHelper(imageData.LockedPrefab, statParent, _startX, out _rt, _adjustWidth);
	}

	private void createAddAtLocation(float _startX, out RectTransform _rt, bool _adjustWidth = true)
	{
		createImageHelper(imageData.AddPrefab, statParent, _startX, out _rt, _adjustWidth);
	}

	private static void createImageHelper(GameObject _prefab, RectTransform _statParent, float _startX, out RectTransform _rt, bool _adjustWidth)
	{
		GameObject stat = Instantiate(_prefab);

		stat.transform.SetParent(_statParent, false);

		_rt = stat.GetComponent<RectTransform>();

		// Offsetting by half the width turns the left-edge x into a centre position. Callers that
		// pass an existing centre disable this.
		float xOffset = _adjustWidth ? _rt.sizeDelta.x / 2 : 0;

		_rt.anchoredPosition = Vector2.right * (_startX + xOffset);
		// Every pip is shown at 80% scale.
		_rt.localScale = 0.8f * Vector3.one;
	}

	private Button addSelectable(RectTransform rt, int slotIndex, RectTransform[] _buttons)
	{
		Button selectable = rt.gameObject.AddComponent<Button>();

		selectable.transition = Selectable.Transition.None;

		var buttonNav = selectable.navigation;

		buttonNav.mode = Navigation.Mode.None;
		selectable.navigation = buttonNav;

		selectable.interactable = true;

		// The click opens the confirm dialog. Only on confirm does the slot turn into an acquired
		// pip at the button's own x, after which the button is destroyed.
		selectable.onClick.AddListener(() =>
		{
			onButtonClick(() =>
			{
				selectable.onClick.RemoveAllListeners();

				RectTransform newRt;

				createAcquiredAtLocation(selectable.transform.localPosition.x, out rt, false);
				Destroy(selectable.gameObject);

				// Slot 2 is the last extra slot, so there is no next slot to promote.
				if (slotIndex < 2)
				{
					// The next slot is replaced by a new add button at the same x. The new button
					// is wired recursively and stored back into the array.
					RectTransform next = _buttons[slotIndex + 1];

					createAddAtLocation(next.transform.localPosition.x, out newRt, false);
					addSelectable(newRt, slotIndex + 1, _buttons);
					Destroy(next.gameObject);

					_buttons[slotIndex + 1] = newRt;
				}
			});
		});

		return selectable;
	}

	private void onButtonClick(System.Action _updateUIAction)
	{
		// The default description stays for any stat type the switch doesn't list.
		string description = "Spend stat point to increse this stat.";

		switch (type)
		{
			case StatType.Health:
				description = "Upgrade to increase total hearts.";
				break;

			case StatType.Strength:
				description = "Upgrade to increase dash damage.";
				break;

			case StatType.Speed:
				description = "Upgrade to increase run speed.";
				break;

			case StatType.Combo:
				description = "Upgrade to reach combo mode faster, and to stay in it longer.";
				break;

			case StatType.Attract:
				description = "Upgrade to pull in coins from further away.";
				break;
		}

		// Costs one stat point. By the time this callback runs, the overlay has already spent the
		// point and raised HandleStatPointSpent. The pips update first, then the stat is
		// incremented.
		BUpgradeConfirmOverlay.InitBuyOrEquipCanvas(type.ToString(), description, "Spend Point", null, 1, BUpgradeConfirmOverlay.CurrencyType.Stat, () =>
		{
			_updateUIAction.Invoke();
			BCharacterSelectUI.CurrentAcquiredStat.IncrementStat(type);
			BGameCenterManager.CheckAllUpgraded();
		}
		);
	}
}
