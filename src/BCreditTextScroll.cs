/*
 * Builds a looping credits roll from a text resource. Each line becomes a heading, text or logo
 * object, placed below the previous one and moved upward every frame. A new line is spawned only
 * after the lowest object rises above the bottom of a fixed area 2048 units tall. The top object
 * is destroyed once it has fully left that area. When the last object is gone the roll starts
 * again from the first line, and nothing moves until AllowScrolling is set.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class BCreditTextScroll : BBaseOverlay {
	public const float yPadding = 10f;

	[SerializeField]
	private GameObject header1Prefab;
	[SerializeField]
	private GameObject header2Prefab;
	[SerializeField]
	private GameObject normalTextPrefab;
	[SerializeField]
	private GameObject gameLogoPrefab;
	[SerializeField]
	private GameObject devLogosPrefab;
	[SerializeField]
	private GameObject cnLogoPrefab;

	[SerializeField]
	private float scrollSpeed;
	[SerializeField]
	private AudioClip creditsMusic;

	/// <summary>
	/// Update multiplies scrollSpeed by 2048 / 712 ≈ 2.88.
	/// </summary>
	public const float baseScreenResolution = 712f;

	private LinkedList<string> lines;
	private LinkedList<GameObject> toScroll = new LinkedList<GameObject>();
	private LinkedListNode<string> currentLine;
	/// <summary>
	/// Type of the most recently placed item, used to pick the gap above the next one; it starts as
	/// None, so the first item gets no gap.
	/// </summary>
	private CreditItem itemAboveNewest;

	public bool AllowScrolling { get; set; }

	protected override void Start () {
		TextAsset textAsset = Resources.Load("Prefabs/UI/credits") as TextAsset;
		// Each entry is one credit line, and convertLine splits its header from its text at a tab.
		lines = new LinkedList<string>(textAsset.text.Split('\n'));
		currentLine = lines.First;

		BAudioManager.Instance.PlayMusic (creditsMusic, null, 0f, tweenTime, 0);
	}

	protected override void Update () {
		base.Update ();

		if (AllowScrolling) {
			// At most one line is added per frame, and only when nothing is shown or the newest
			// item has risen above the bottom edge.
			if (toScroll.Count == 0 || toScroll.Last.Value.transform.localPosition.y > -halfScreenHeight) {
				if (currentLine != null) {
					convertLine (currentLine.Value);
					currentLine = currentLine.Next;
				}
			}
			foreach (GameObject go in toScroll) {
				go.transform.position += Vector3.up * Time.deltaTime * (scrollSpeed * (2048f / baseScreenResolution));
			}
		}

		if (toScroll.Count > 0) {
			GameObject first = toScroll.First.Value;
			float y = first.transform.localPosition.y;
			RectTransform fRT = first.GetComponent<RectTransform> ();

			// Only the first item is checked, once per frame, and it is removed after its bottom
			// edge passes above the top edge.
			if (y - fRT.rect.height / 2f > halfScreenHeight) {
				toScroll.RemoveFirst ();
				Destroy (first.gameObject);

				if (toScroll.Count == 0) {
					// Restarts the roll. itemAboveNewest still holds the last type, so the first
					// line of the next pass is spaced from that item.
					currentLine = lines.First;
				}
			}
		}
	}

	/// <summary>
	/// Gap in units between an item and the one placed below it, chosen mostly by the upper item;
	/// Normal text followed by a Heading1 gets 150, and a Heading1 followed by the developer logos
	/// gets 50.
	/// </summary>
	private float getSpacingForPair (CreditItem _above, CreditItem _below) {
		switch (_above) {
		case CreditItem.None:
			return 0;
		case CreditItem.Heading1:
			if (_below == CreditItem.DevImage) {
				return 50;
			} else {
				return 100;
			}
		case CreditItem.GameImage:
			return 500;
		case CreditItem.DevImage:
			return 400;
		case CreditItem.CNImage:
			return 300;
		case CreditItem.Heading2:
			return 30;
		case CreditItem.Normal:
			switch (_below) {
			case CreditItem.Heading1:
				return 150;
			case CreditItem.Heading2:
				return 70;
			default:
				return 20;
			}
		default:
			return 0;
		}
	}

	private void convertLine (string _line) {
		string[] lineSplit = _line.Split ('\t');
		string header = lineSplit [0];
		string line = lineSplit.Length > 1 ? lineSplit [1] : string.Empty;

		GameObject newObj = null;
		RectTransform newRT = null;

		CreditItem itemAbove = itemAboveNewest;

		// Header tags are matched as substrings anywhere in the first tab field.
		if (header.Contains ("_image")) {
			if (header.Contains ("_game")) {
				newObj = Instantiate (gameLogoPrefab);
				itemAboveNewest = CreditItem.GameImage;
			} else if (header.Contains ("_dev")) {
				newObj = Instantiate (devLogosPrefab);
				itemAboveNewest = CreditItem.DevImage;
			} else if (header.Contains ("_cn")) {
				newObj = Instantiate (cnLogoPrefab);
				itemAboveNewest = CreditItem.CNImage;
			}
			newRT = newObj.GetComponent<RectTransform> ();
		} else {
			if (header.Contains ("_h1")) {
				newObj = Instantiate (header1Prefab);
				itemAboveNewest = CreditItem.Heading1;
			} else if (header.Contains ("_h2")) {
				newObj = Instantiate (header2Prefab);
				itemAboveNewest = CreditItem.Heading2;
			} else {
				newObj = Instantiate (normalTextPrefab);
				itemAboveNewest = CreditItem.Normal;
			}

			TextMeshProUGUI tmp = newObj.GetComponent<TextMeshProUGUI> ();
			tmp.text = line;

			Vector2 preferred = tmp.GetPreferredValues ();
			newRT = tmp.GetComponent<RectTransform> ();
			// Sized to the text's preferred size plus 20 units of height, so the rect height used
			// for placement matches the text.
			preferred.y += 20f;
			newRT.sizeDelta = preferred;
		}

		newRT.SetParent (transform, false);

		float spacing = getSpacingForPair (itemAbove, itemAboveNewest);
		float lowerBound = -halfScreenHeight;
		Vector2 last;
		if(toScroll.Count == 0){
			last = new Vector2(0, lowerBound);
		} else {
			last = toScroll.Last.Value.GetComponent<RectTransform>().anchoredPosition;
		}
		// The new centre sits below the previous centre by half the new item's height plus the
		// gap; a first item 40 units tall lands at -1024 - 20 - 0 = -1044.
		newRT.anchoredPosition = new Vector2(0f, last.y - newRT.rect.height / 2f - spacing);

		toScroll.AddLast (newObj);
	}

	private static float halfScreenHeight {
		get {
			return 1024f;
		}
	}

	private enum CreditItem {
		None,
		Heading1,
		Heading2,
		Normal,
		GameImage,
		DevImage,
		CNImage
	}

	protected override void onEscape () {
		this.ExitCredits ();
	}

	public void ExitCredits () {
		GoToTitle ();
		BBaseUI.PlayUISfx (CFUISfx.ButtonBackward, 0.6f);
	}
}
