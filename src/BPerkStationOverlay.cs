/*
 * Shows a choice of up to three perks and equips the one the player picks. LaunchPerkOverlay and
 * OnRerollAdWatched both call rollAndSetChoices. It clears old button listeners, asks
 * PlayerManager for choices, binds them to the three buttons and activates the object, whose
 * OnEnable plays the staggered slide-in. The listeners are static lambdas that read and write the
 * selection through Instance. A tap selects a perk and a second tap on it deselects it. Close
 * equips the selection, or asks before leaving without one.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BPerkStationOverlay : BBaseOverlay
{
    //Instance access - Singleton Logic     
    public static BPerkStationOverlay Instance { get; private set; }

    //Cached
    [SerializeField] TextMeshProUGUI selectedPerkName;
    [SerializeField] TextMeshProUGUI selectedPerkDesc;
    [SerializeField] Button choice1;
    [SerializeField] Button choice2;
    [SerializeField] Button choice3;
    [SerializeField] Button reroll;

    [SerializeField] Sprite[] perkSprites;
    
    //Animatable objects
    [SerializeField] GameObject[] piecesToAnimate;
    
    //Internal varaibles
    Perk? selectedPerk;
    Perk[] currentPerks;
    /// <summary>
    /// Unused perk count taken at roll time; it decides whether reroll is shown and whether the
    /// pieces animate out.
    /// </summary>
    int unusedPerksAtStart;
    
    //Vars
    const int tweenDistanceForPieces = 2048;      // In canvas units
    const float tweenTimeForPieces = 0.4f;
    
    protected override void Awake()
    {
        base.Awake();

        Instance = this;
        Instance.gameObject.SetActive(false);
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        
        setCanCallEscapeTrue();

        animateInScale();
    }
    void OnDisable()
    {
        // Listeners are dropped when the overlay hides; the next roll binds fresh ones.
        choice1.onClick.RemoveAllListeners();
        choice2.onClick.RemoveAllListeners();
        choice3.onClick.RemoveAllListeners();
    }
    void OnDestroy()
    {
        Instance = null;
    }

    void rollAndSetChoices()
    {
        // Listeners are removed before new ones are added, so a reroll does not leave earlier
        // choices bound to the same buttons.
        Instance.choice1.onClick.RemoveAllListeners();
        Instance.choice2.onClick.RemoveAllListeners();
        Instance.choice3.onClick.RemoveAllListeners();
        
        Instance.selectedPerk = null;

        Instance.resetContent();

        currentPerks = PlayerManager.GetPerkChoices();

        // One choice goes on the middle button and two go on the outer buttons; three or more fill
        // all three buttons with the first three.
        if (currentPerks.Length == 1)
        {
            setInteractableToDisabled(choice1);
            setInteractableToEquipPerk(choice2, currentPerks[0]);
            setInteractableToDisabled(choice3);
        }
        else if (currentPerks.Length == 2)
        {
            setInteractableToEquipPerk(choice1, currentPerks[0]);
            setInteractableToDisabled(choice2);
            setInteractableToEquipPerk(choice3, currentPerks[1]);
        }
        else
        {
            setInteractableToEquipPerk(choice1, currentPerks[0]);
            setInteractableToEquipPerk(choice2, currentPerks[1]);
            setInteractableToEquipPerk(choice3, currentPerks[2]);
        }

        unusedPerksAtStart = PlayerManager.GetNumberOfUnusedPerks(true);
        
        // Activating here runs OnEnable, and with it the slide-in, after the choices are bound.
        base.gameObject.SetActive(true);
    }

    //Helpers
    static void setInteractableToEquipPerk(Button _btn, Perk _perk)
    {
        //make it visible 
        _btn.gameObject.SetActive(true);
        
        //grab the perk info and bind the desc info, name, etc
        ShopItem perkInfo = ShopItemInventory.PerkItems[Utilities.GetIndex(_perk)];
        
        //attach an onclick to equip the perk the button is holding
        _btn.onClick.AddListener(() =>
        {
            // Every tap first stops all pulses and clears the name and description, so at most one
            // button pulses at a time.
            Instance.resetContent();

            if (Instance.selectedPerk != _perk || !Instance.selectedPerk.HasValue)
            {
                PlayUISfx(CFUISfx.ButtonForward);

                // An endless yoyo between full size and 0.9 scale, 0.6 s each way, marks the
                // selected perk until resetContent kills it.
                _btn.transform.DOScale(Vector3.one * 0.9f, 0.6f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
                
                Instance.selectedPerk = _perk;
                Instance.selectedPerkName.text = perkInfo.Name;
                Instance.selectedPerkDesc.text = perkInfo.Description;
            }
            else
            {
                // Tapping the selected perk again deselects it; the texts stay empty after
                // resetContent.
                PlayUISfx(CFUISfx.ButtonBackward);

                Instance.selectedPerk = null;
            }
        });
        
        //set the underlying artwork to show whats there
        foreach (Sprite sprite in Instance.perkSprites)
        {
            // The sprite whose name equals the perk's shop item name is used. If several match,
            // the last one wins; with no match, the button keeps its sprite.
            if (sprite.name == perkInfo.Name)
            {
                _btn.GetComponent<Image>().sprite = sprite;
            }
        }
    }
    static void setInteractableToDisabled(Button _btn)
    {
        _btn.gameObject.SetActive(false);
    }
    
    void resetContent()
    {
        //Stop the tweeners 
        Instance.choice1.transform.DOKill(true);
        // After DOKill, a zero-length scale to one, completed at once, puts the button back at
        // full size.
        Instance.choice1.transform.DOScale(Vector3.one, 0).Kill(true);
        Instance.choice2.transform.DOKill(true);
        Instance.choice2.transform.DOScale(Vector3.one, 0).Kill(true);
        Instance.choice3.transform.DOKill(true);
        Instance.choice3.transform.DOScale(Vector3.one, 0).Kill(true);
        
        Instance.selectedPerkName.text = string.Empty;
        Instance.selectedPerkDesc.text = string.Empty;
    }

    IEnumerator animatePieces(bool _in)
    {
        // Reroll is offered only when more than three unused perks existed at roll time: 4 shows
        // it and 3 hides it.
        reroll.gameObject.SetActive(unusedPerksAtStart > 3);

        foreach (var go in piecesToAnimate)
        {
            if (_in)
            {
                // From with SetRelative starts each piece 2048 canvas units below its place and
                // brings it up, activating it as the move starts; pieces start 0.15 s apart.
                go.transform.DOLocalMoveY(-tweenDistanceForPieces, tweenTimeForPieces).From().SetEase(Ease.OutBack).SetRelative().OnStart(() =>
                {
                    go.SetActive(true);
                });
            }
            else
            {
                // The Y is stored so the piece can be snapped back after it slides up and hides,
                // ready for the next slide-in.
                float originalY = go.transform.localPosition.y;
                
                go.transform.DOLocalMoveY(tweenDistanceForPieces, tweenTimeForPieces).SetRelative().SetEase(Ease.InBack).OnComplete(() =>
                {
                    go.SetActive(false);

                    go.transform.DOLocalMoveY(originalY, 0).Kill(true);
                });
            }

            yield return new WaitForSeconds(0.15f);
        }
    }
    protected override Tweener animateInScale()
    {
        Color tempColor = bgColor;

        bg.color = Color.clear;
        
        StartCoroutine(animatePieces(true));
        
        // The background goes from clear to bgColor. SetUpdate(true) keeps it running while
        // Time.timeScale is 0, and the tween is returned so callers can chain it.
        return bg.DOColor(tempColor, tweenTime).SetUpdate(true);
    }
    protected override Tweener animateOutScale()
    {
        // With no unused perks at roll time, the pieces stay put and only the background fades.
        if (unusedPerksAtStart > 0)
        {
            StartCoroutine(animatePieces(false));
        }

        // The fade waits 0.15 s; callers deactivate the object in its OnComplete.
        return bg.DOColor(Color.clear, tweenTime).SetUpdate(true).SetDelay(0.15f);
    }

    public void Reroll()
    {
        PlayUISfx(CFUISfx.ButtonForward);
        
        // Only the ad is requested here; the reroll itself happens in OnRerollAdWatched.
        BGenericConfirmOverlay.SpawnConfirm("Reroll", "Do you want to watch another ad to reroll for new Perk choices?",()=>
        {
            AdManager.PlayAdForType(AdManager.CFAdType.RerollPerkStation, true);
        });
    }
    
    public void Info()
    {
        PlayUISfx(CFUISfx.ButtonForward);
        
        BEquippedPerksOverlay.SpawnConfirm(null, () => PlayUISfx(CFUISfx.ButtonBackward));
    }
    
    public void Close()
    {
        PlayUISfx(CFUISfx.ButtonForward);

        // The perk is equipped before the exit animation starts.
        if (selectedPerk != null)
        {
            PlayerManager.EquipPerk(selectedPerk.Value);
            
            animateOutScale().OnComplete(() => Instance.gameObject.SetActive(false));
        }
        else
        {
            BGenericConfirmOverlay.SpawnConfirm(
                "Leave Without Picking?",
                "Are you sure you want to leave without equipping a Perk? You've earned it!",
                () => 
                {
                    // Confirming leaves without calling EquipPerk.
                    animateOutScale().OnComplete(() => Instance.gameObject.SetActive(false));
                });
        }
    }
    
    public static void LaunchPerkOverlay()
    {
        Instance.rollAndSetChoices();
    }

    public static void OnRerollAdWatched()
    {
        Instance.rollAndSetChoices();
        // Marks that a reroll happened, saves, and reports progress of 1 on the reroll
        // achievement.
        BGameCenterManager.HasRerolledOnce = true;
        SaveLoadManager.Save();
        BGameCenterManager.ReportProgress(GameCenterConstants.ACH_REROLL, 1);
    }
    
    protected override void onEscape()
    {
        // Escape behaves like the Close button, including the confirm prompt when nothing is
        // selected.
        Close();
    }
}   
