/*
 * After a stage is cleared, offers up to three perks to pick, with an optional ad-paid reroll.
 * LaunchLevelEndOverlay fills the header and rolls the choices, and the roll ends by activating
 * the object, which triggers OnEnable and the in-animation. Clicking a choice toggles the
 * selection. Close equips the selection or asks to continue without one, and the out-animation
 * later raises DoneWithLevelEndOverlay. Choice listeners are added on every roll and removed on
 * reroll and on disable, so they don't pile up.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BLevelEndOverlay : BBaseOverlay
{
    /// <summary>
    /// Cleared in Awake and set once the out-animation, or the timed no-perks header sequence, has
    /// run. InLevelEnd is true only while the overlay is enabled.
    /// </summary>
    public static bool DoneWithLevelEndOverlay = false;
    public static bool InLevelEnd = false;
    [SerializeField]
    private TMPro.TextMeshProUGUI stageHeader;
    [SerializeField]
    private TMPro.TextMeshProUGUI selectedPerkName;
    [SerializeField]
    private TMPro.TextMeshProUGUI selectedPerkDesc;
    [SerializeField]
    private GameObject hasPerksGroup;
    [SerializeField]
    private GameObject noPerksGroup;
    [SerializeField]
    private Button choice1;
    [SerializeField]
    private Button choice2;
    [SerializeField]
    private Button choice3;
    [SerializeField]
    private Button reroll;
    [SerializeField]
    private Sprite[] perkSprites;
    [SerializeField]
    private GameObject[] piecesToAnimate;

    public static BLevelEndOverlay Instance { get; private set; }

    /// <summary>
    /// Null means nothing is chosen, and Close treats that as skipping the perk.
    /// </summary>
    private Perk? selectedPerk          = null;
    private Perk[] currentPerks         = null;
    /// <summary>
    /// Drives the layout: 0 plays the header-only sequence, and the reroll button shows only when
    /// the count is above 3.
    /// </summary>
    private int unusedPerksAtStart      = 0;

    private const int tweenDistanceForPieces = 2048;
    private const float tweenTimeForPieces = 0.4f;

    private static void setInteractableToEquipPerk(Button _btn, Perk _perk)
    {
        _btn.gameObject.SetActive(true);
        _btn.interactable = true;
        // PerkItems is indexed by the perk's index. The button's sprite is the one whose name
        // matches that shop item's name.
        ShopItem perkInfo = ShopItemInventory.PerkItems[_perk.GetIndex()];

        _btn.onClick.AddListener(delegate
        {
            // Every click first stops the pulse on all three buttons and clears the texts.
            // Clicking the selected perk again therefore deselects it and leaves the name and
            // description blank.
            Instance.resetContent();
            if (Instance.selectedPerk != _perk)
            {
                BBaseUI.PlayUISfx(CFUISfx.ButtonForward, 0.6f);
                // Loops forever (-1), yoyoing between full size and 0.9 every 0.6s until
                // resetContent kills it.
                _btn.transform.DOScale(Vector3.one * 0.9f, 0.6f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
                Instance.selectedPerk = _perk;
                Instance.selectedPerkName.text = perkInfo.Name;
                Instance.selectedPerkDesc.text = perkInfo.Description;
            }
            else
            {
                BBaseUI.PlayUISfx(CFUISfx.ButtonBackward, 0.6f);
                Instance.selectedPerk = null;
            }
        });

        foreach (var sprite in Instance.perkSprites)
        {
            if (sprite.name == perkInfo.Name) _btn.GetComponent<Image>().sprite = sprite;
        }
    }

    private static void setInteractableToDisabled(Button _btn)
    {
        _btn.gameObject.SetActive(false);
    }

    public static void LaunchLevelEndOverlay()
    {
        // Environment and Level are zero-based; for example, Environment 0 and Level 2 show "Stage
        // 1-3 Cleared!".
        Instance.stageHeader.text = "Stage " + (EnvironmentManager.Environment + 1).ToString() + "-" + (EnvironmentManager.Level + 1).ToString() + " Cleared!";
        Instance.rollAndSetChoices();
    }

    public static void OnRerollAdWatched()
    {
        // Clearing listeners before the new roll keeps the old perk closures from also firing on
        // these buttons.
        Instance.choice1.onClick.RemoveAllListeners();
        Instance.choice2.onClick.RemoveAllListeners();
        Instance.choice3.onClick.RemoveAllListeners();

        Instance.selectedPerk = null;

        Instance.resetContent();
        Instance.rollAndSetChoices();
        BGameCenterManager.HasRerolledOnce = true;
        SaveLoadManager.Save();

        BGameCenterManager.ReportProgress(GameCenterConstants.ACH_REROLL, 1);
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;

        DoneWithLevelEndOverlay = false;

        Instance.gameObject.SetActive(false);//Deactivate on launch by default so it doesn't kick off everything's awake
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        setCanCallEscapeTrue();
        animateInScale();
        InLevelEnd = true;
    }

    private void OnDisable()
    {
        choice1.onClick.RemoveAllListeners();
        choice2.onClick.RemoveAllListeners();
        choice3.onClick.RemoveAllListeners();
        InLevelEnd = false;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// One perk sits in the middle slot, two use the outer slots, and three or more fill all slots
    /// with the first three.
    /// </summary>
    private void rollAndSetChoices()
    {
        currentPerks = PlayerManager.GetPerkChoices();
        hasPerksGroup.SetActive(true);
        noPerksGroup.SetActive(false);

        //Zero choices
        if (currentPerks.Length == 0)
        {
            hasPerksGroup.SetActive(false);
            noPerksGroup.SetActive(true);
            setInteractableToDisabled(choice1);
            setInteractableToDisabled(choice2);
            setInteractableToDisabled(choice3);
        }
        //one choice
        else if (currentPerks.Length == 1)
        {
            setInteractableToDisabled(choice1);
            setInteractableToEquipPerk(choice2, currentPerks[0]);
            setInteractableToDisabled(choice3);
        }
        //two choices
        else if (currentPerks.Length == 2)
        {
            setInteractableToEquipPerk(choice1, currentPerks[0]);
            setInteractableToDisabled(choice2);
            setInteractableToEquipPerk(choice3, currentPerks[1]);
        }
        //3 choices
        else
        {
            setInteractableToEquipPerk(choice1, currentPerks[0]);
            setInteractableToEquipPerk(choice2, currentPerks[1]);
            setInteractableToEquipPerk(choice3, currentPerks[2]);
        }

        // Computed before SetActive, so the in-animation started by OnEnable reads the current
        // count. On a reroll the object is already active and OnEnable does not run again.
        unusedPerksAtStart = PlayerManager.GetNumberOfUnusedPerks(true);
        gameObject.SetActive(true);
    }

    private void resetContent()
    {
        // DOKill(true) completes any running pulse before the zero-length scale tween snaps the
        // button back to full size.
        Instance.choice1.transform.DOKill(true);
        Instance.choice1.transform.DOScale(Vector3.one, 0f).Kill(true);

        Instance.choice2.transform.DOKill(true);
        Instance.choice2.transform.DOScale(Vector3.one, 0f).Kill(true);

        Instance.choice3.transform.DOKill(true);
        Instance.choice3.transform.DOScale(Vector3.one, 0f).Kill(true);

        Instance.selectedPerkName.text = string.Empty;
        Instance.selectedPerkDesc.text = string.Empty;
    }

    /// <summary>
    /// Pieces rise from 2048 units below, or leave 2048 units upward and then snap back to their
    /// stored Y, one every 0.15s. The done flag is raised once every piece's out-tween has started
    /// and the final 0.15s wait ends.
    /// </summary>
    private IEnumerator animatePieces(bool _in)
    {
        reroll.gameObject.SetActive(unusedPerksAtStart > 3);

        foreach (GameObject go in piecesToAnimate)
        {
            if (_in)
            {
                go.transform.DOLocalMoveY(-tweenDistanceForPieces, tweenTimeForPieces).From().SetEase(Ease.OutBack).SetRelative(true).OnStart(delegate {
                    go.SetActive(true);
                });
            }
            else
            {
                float originalY = go.transform.localPosition.y;
                go.transform.DOLocalMoveY(tweenDistanceForPieces, tweenTimeForPieces).SetEase(Ease.InBack).SetRelative(true).OnComplete(delegate {
                    go.SetActive(false);
                    go.transform.DOLocalMoveY(originalY, 0f).Kill(true);
                });
            }
            yield return new WaitForSeconds(0.15f);
        }

        //This is what we check to delete things.
        if (!_in) DoneWithLevelEndOverlay = true;
    }

    private IEnumerator animatePiecesForNoPerks()
    {
        // Snaps the header to local Y 200 so it rises to there from 2048 below. It holds for 1.9s,
        // then leaves and raises the done flag without any button press.
        stageHeader.transform.DOLocalMoveY(200f, 0f).Kill(true);

        stageHeader.transform.DOLocalMoveY(-tweenDistanceForPieces, tweenTimeForPieces).From().SetEase(Ease.OutBack).SetRelative(true).OnStart(delegate {
            stageHeader.gameObject.SetActive(true);
        });

        yield return new WaitForSeconds(1.9f);

        stageHeader.transform.DOLocalMoveY(tweenDistanceForPieces, tweenTimeForPieces).SetEase(Ease.InBack).SetRelative(true).OnComplete(delegate {
            stageHeader.gameObject.SetActive(false);
            DoneWithLevelEndOverlay = true;
        });
    }

    protected override Tweener animateInScale()
    {
        var initColor = bgColor;
        bg.color = Color.clear;

        if (unusedPerksAtStart == 0)
            StartCoroutine(animatePiecesForNoPerks());
        else
            StartCoroutine(animatePieces(true));
        // SetUpdate(true) runs the background fade on unscaled time.
        return bg.DOColor(initColor, tweenTime).SetUpdate(true);
    }

    protected override Tweener animateOutScale()
    {
        // With no perks, the header sequence handles its own exit, so only the background fade
        // runs here.
        if (unusedPerksAtStart > 0)
            StartCoroutine(animatePieces(false));

        return bg.DOColor(Color.clear, tweenTime).SetUpdate(true);
    }

    public void Reroll()
    {
        BBaseUI.PlayUISfx(CFUISfx.ButtonForward, 0.6f);
        // Only the ad request happens here; the choices change only when OnRerollAdWatched runs.
        BGenericConfirmOverlay.SpawnConfirm("Reroll", "Do you want to watch an ad to reroll for new Perk choices?", delegate {
            AdManager.PlayAdForType(AdManager.CFAdType.Reroll, true);
        }, null);
    }

    public void Info()
    {
        BBaseUI.PlayUISfx(CFUISfx.ButtonForward, 0.6f);
        BEquippedPerksOverlay.SpawnConfirm(null, delegate
        {
            BBaseUI.PlayUISfx(CFUISfx.ButtonBackward, 0.6f);
        });
    }

    public void Close()
    {
        // A chosen perk is equipped right away. Otherwise, only accepting the confirmation runs
        // the same out-animation and deactivation.
        if (selectedPerk != null)
        {
            PlayerManager.EquipPerk(selectedPerk.Value);
            BBaseUI.PlayUISfx(CFUISfx.ButtonBigSound, 0.6f);
            animateOutScale().OnComplete(delegate
            {
                Instance.gameObject.SetActive(false);
            });
        }
        else
        {
            BGenericConfirmOverlay.SpawnConfirm("Continue Without Picking?", "Are you sure you want to go to the next stage without equipping a Perk?", delegate
            {
                BBaseUI.PlayUISfx(CFUISfx.ButtonBigSound, 0.4f);
                animateOutScale().OnComplete(delegate
                {
                    Instance.gameObject.SetActive(false);
                });
            }, null);
        }
    }

    protected override void onEscape()
    {
        Close();
    }
}
