/*
 * Drives a character picker that cycles a shared static index over every character, skipping
 * locked ones, and updates the level text, XP slider, name header, page dots and offer stickers
 * for the current pick. Awake fills the static lookup arrays, Start measures each model's height,
 * and every change calls notifyCharacterChange. That method does not animate directly: it enqueues
 * a closure that builds the piston's drop tween. A self-restarting coroutine drains that queue,
 * finishing superseded drops at once so only the newest pick swaps the model in and sends the
 * piston back up. Other components read the current pick through the static accessors and events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BCharacterSelectUI : MonoBehaviour
{
    /// <summary>
    /// Piston speed in anchored units per second. Tween time is distance divided by this, so a
    /// 580-unit drop takes 0.58 s.
    /// </summary>
    private const float pistonVelocity = 1000.0f;
    /// <summary>
    /// Shared by every instance. It indexes characters, baseStats, acquiredStats, characterHeights
    /// and characterRefs alike, so all of them must list characters in the same order.
    /// </summary>
    private static int characterIndex;
    private static BaseStats[] baseStats;
    private static AcquiredStats[] acquiredStats;
    private static Character[] characters;
    private static Character[] availableCharacters;
    /// <summary>
    /// One dot per available character, not per character, so dot positions follow
    /// availableCharacters.
    /// </summary>
    private static Image[] pages;
    private static float[] characterHeights;
    public static OnCharacterChange HandleCharacterChange;
    public static OnCharacterChange HandlePreCharacterChange;
    /// <summary>
    /// Pending piston-drop builders. Each one builds its tween only when doQueuedTweens dequeues
    /// it, not when the change is requested.
    /// </summary>
    private Queue<Func<Tweener>> queuedDownTweens = new Queue<Func<Tweener>>();
    private WaitForSeconds queueWait = new WaitForSeconds(0.04f);
    private Tweener pistonUpTween;
    /// <summary>
    /// Resting Y of the piston, captured in Awake. Every drop target and rise is measured from it.
    /// </summary>
    private float pistonOriginalAnchorY;
    //Regular
    [Header("Regular Refs")]
    [SerializeField] private TextMeshProUGUI levelText;
    [SerializeField] private Slider xpSlider;
    [SerializeField] private TextMeshProUGUI headerText;
    [SerializeField] private RectTransform piston;
    [SerializeField] private RectTransform[] characterRefs;
    [SerializeField] private RectTransform classified;
    [SerializeField] private RectTransform specialOfferSticker;
    [SerializeField] private RectTransform specialOfferBurst;
    [SerializeField] private RectTransform xpDoubleOffer;
    [SerializeField] private Button[] cycleButtons;
    //Pagination
    [Header("Pagination")]
    [SerializeField] private RectTransform pageParent;
    [SerializeField] private RectTransform baseBubble;
    [SerializeField] private Sprite offSprite;
    [SerializeField] private Sprite onSprite;
    public delegate void OnCharacterChange();
    /// <summary>
    /// These accessors fail whenever the static arrays are null, which is before Awake or after
    /// OnDestroy.
    /// </summary>
    public static BaseStats CurrentBaseStat{ get {return baseStats[characterIndex];}}
    public static AcquiredStats CurrentAcquiredStat{ get {return acquiredStats[characterIndex];}}
    public static Character CurrentCharacter {get {return characters[characterIndex];}}
    
    private void Awake()
    {
        // Runs in Awake so the arrays exist before any Start or event handler reads the current
        // character.
        populateArrays();
        BMonitorFocus.HandleCharacterUnlocked += onCharacterUnlock;
        pistonOriginalAnchorY = piston.anchoredPosition.y;
    }
    
    private IEnumerator Start()
    {
        // Fixed 50 percent text, matching the halved cost that BMonitorFocus applies to featured
        // characters.
        string discountText = $"{50}%\noff";
        TextMeshProUGUI child = specialOfferSticker.GetComponentInChildren<TextMeshProUGUI>();
        child.text = discountText;
        checkIfItemIsSpecial(false);
        checkIfSpecialItemBurst(false);
        
        // Heights are read one frame later. They are taken while the models are still active,
        // because the loop below hides them.
        yield return null;
        
        characterHeights = new float[characterRefs.Length];
        for (int i = 0; i < characterRefs.Length; i++)
        {
            RectTransform rect = characterRefs[i];
            MeshRenderer mesh = rect.GetComponentInChildren<MeshRenderer>();
            characterHeights[i] = mesh.bounds.size.y;
        }
        
        foreach (RectTransform charRef in characterRefs)
        {
            charRef.gameObject.SetActive(false);
        }
        
        // Restores the saved active character before the first display.
        characterIndex = Utilities.GetIndex(PlayerManager.ActiveCharacter);
        
        StartCoroutine(doQueuedTweens());
        // -1 marks the first display: there is no previous model to remove, and the drop is
        // completed instantly.
        notifyCharacterChange(-1);
    }

    /// <summary>
    /// Each pass dequeues at most one builder, waits 0.04 s and starts a fresh copy of itself, so
    /// polling continues for the object's lifetime. If three clicks enqueue A, B and C, A and B are
    /// completed immediately. Their OnComplete handlers see a non-empty queue and place no model,
    /// and only C plays out and shows its character.
    /// </summary>
    private IEnumerator doQueuedTweens()
    {
        if (queuedDownTweens.Count > 0)
        {
            Func<Tweener> top = queuedDownTweens.Dequeue();
            Tweener tween = top.Invoke();

            if (queuedDownTweens.Count > 0)
            {
                // Kill(true) completes the tween, so its OnComplete still runs and removes the
                // previous model.
                tween.Kill(true);
            }
            else
            {
                yield return tween.WaitForCompletion();
            }
        }

        yield return queueWait;
        StartCoroutine(doQueuedTweens());
    }
    
    private void OnDestroy()
    {
        BMonitorFocus.HandleCharacterUnlocked -= onCharacterUnlock;
        // Clears the statics. Anything that reads the Current accessors afterwards fails until a
        // new instance runs Awake.
        baseStats = null;
        acquiredStats = null;
        characters = null;
        availableCharacters = null;
        characterHeights = null;
    }
    
    private void notifyCharacterChange(int _previousIndex)
    {
        // Only unlocked characters become the active one and trigger a save. Locked ones are just
        // viewed.
        if (PlayerManager.IsCharacterUnlocked(CurrentCharacter))
        {
            PlayerManager.SetActiveCharacter(CurrentCharacter);
            SaveLoadManager.Save();
        }

        updatePageIndicator();
        
        // Captured so the deferred closure uses this change's index, even if characterIndex moves
        // again before the closure runs.
        int curIndex = characterIndex;
        AcquiredStats acq = CurrentAcquiredStat;

        levelText.text = $"Level {CurrentAcquiredStat.Level}";

        // The slider is reset to empty and then fills over 1 s. For example, XP 30 of 120 fills to
        // 0.25, and a character at the level cap fills completely.
        xpSlider.normalizedValue = 0;
        if (AcquiredStats.IsAtLevelCap(acq.Level))
        {
            xpSlider.DOValue(1.0f, 1.0f).SetEase(Ease.Linear);
        }
        else
        {
            xpSlider.DOValue((float)acq.XP / acq.XPTillNextLevel, 1.0f).SetEase(Ease.Linear);
        }

        // Null when no shop item matches. SingleOrDefault throws if more than one matches.
        CharacterShopItem shopItem = ShopItemInventory.Characters.SingleOrDefault(c => c.Character == CurrentCharacter);
        // && binds tighter than ||, so the name is hidden when there is no shop item, or when the
        // character is both locked and classified.
        if (shopItem == null || !PlayerManager.IsCharacterUnlocked(CurrentCharacter) &&
            BDynamicContentManager.CMSInfo.IsCharacterClassified(CurrentCharacter))
        {
            headerText.text = "????";
        }
        else
        {
            headerText.text = shopItem.Name;
        }
        
        // Fires before the drop is queued, so listeners such as BMonitorFocus update at once, not
        // after the animation.
        if (HandlePreCharacterChange != null)
        {
            HandlePreCharacterChange();
        }
        
        bool displaySpecialOffer = !BDynamicContentManager.CMSInfo.IsCharacterClassified(CurrentCharacter) &&
                                   shopItem != null && BDynamicContentManager.CMSInfo.IsIPFeatured(shopItem.IP);
        
        // The piston drops far enough to clear the taller of the outgoing and incoming models.
        float curHeight = characterHeights[curIndex];
        float previousHeight = _previousIndex == -1 ? curHeight : characterHeights[_previousIndex];
        float maxHeight = Mathf.Max(curHeight, previousHeight);
        
        // Example: rest 0, piston height 400 and max height 300 give a target of 0 - (280 + 300) =
        // -580.
        float targetY = pistonOriginalAnchorY - (piston.rect.size.y * 0.7f + maxHeight);
        // The duration is fixed now, from the piston's position at request time, not when the
        // queued drop starts.
        float time = Mathf.Abs(piston.anchoredPosition.y - targetY) / pistonVelocity;

        if (pistonUpTween != null)
        {
            // Stops an in-progress rise so it does not fight the new drop. The OnKill handler
            // nulls the field.
            pistonUpTween.Kill();
        }

        Character characterForSpecial = CurrentCharacter;
        Func<Tweener> queueMe = () =>
        {
            Tweener downTween = piston.DOAnchorPosY(targetY, time).
                SetEase(Ease.Linear).
                OnComplete(() =>
                {

                    if (_previousIndex != -1)
                    {
                        characterRefs[_previousIndex].gameObject.SetActive(false);
                        characterRefs[_previousIndex].SetParent(null);
                    }

                    // Only the last queued drop places a model. Superseded drops leave that to a
                    // later closure.
                    if (queuedDownTweens.Count == 0)
                    {
                        RectTransform cur = characterRefs[curIndex];
                        cur.gameObject.SetActive(true);
                        cur.SetParent(piston, false);
                        cur.localPosition = Vector3.zero;
                        // Fixed scale and offset that place the model on the piston.
                        cur.transform.localScale = Vector2.one * 220f;
                        cur.anchoredPosition = new Vector2(0, 120);
                        SkeletonAnimator skeleton = cur.GetComponentInChildren<SkeletonAnimator>();
                        bool unlocked = PlayerManager.IsCharacterUnlocked(CurrentCharacter);
                        bool classifiedSwitch = false;
                        // Unlocked models are tinted white and classified ones black with the
                        // overlay. A locked, unclassified model gets no tint change here.
                        if (unlocked)
                        {
                            skeleton.skeleton.SetColor(BShopHandler.White);
                            BSpineEquipmentAttacherShop attacher = cur.GetComponentInChildren<BSpineEquipmentAttacherShop>();
                            // Equipment listeners are fired only for a model whose attacher has
                            // not yet equipped anything.
                            if (attacher != null && !attacher.HasEquippedAtLeastOnce)
                            {
                                if (PlayerManager.HandleEquipmentChange != null)
                                {
                                    PlayerManager.HandleEquipmentChange();
                                }
                            }
                        }
                        else if (BDynamicContentManager.CMSInfo.IsCharacterClassified(CurrentCharacter))
                        {
                            skeleton.skeleton.SetColor(BShopHandler.Black);
                            classifiedSwitch = true;
                            classified.SetParent(cur);
                            classified.localPosition = Vector3.up;
                        }
                        classified.gameObject.SetActive(classifiedSwitch);
                        
                        bringPistonUp();
                        // The burst and double-XP offer show only for an unlocked, featured
                        // character. The sticker below covers locked ones.
                        checkIfSpecialItemBurst(unlocked && displaySpecialOffer);
                    }
                });

            // Set when the drop begins, using the character captured at request time.
            checkIfItemIsSpecial(!PlayerManager.IsCharacterUnlocked(characterForSpecial) && displaySpecialOffer);

            if (_previousIndex == -1)
            {
                // On first display the drop jumps straight to its end, but the rise started from
                // OnComplete still animates.
                downTween.Kill(true);
            }

            // Fires once for every queued change as it is dequeued, including superseded ones.
            if (HandleCharacterChange != null)
            {
                HandleCharacterChange();
            }
            return downTween;
        };
        
        queuedDownTweens.Enqueue(queueMe);
    }

    private void bringPistonUp()
    {
        // Duration scales with the remaining distance to rest, at the same speed as the drop.
        float time = Mathf.Abs(piston.anchoredPosition.y - pistonOriginalAnchorY) / pistonVelocity;
        pistonUpTween = piston.DOAnchorPosY(pistonOriginalAnchorY, time).
            SetEase(Ease.Linear).
            OnKill(() =>
            {
                // Clearing the field on kill, including natural completion, lets
                // notifyCharacterChange skip killing a finished tween.
                pistonUpTween = null;
            });
    }
    
    private void populateArrays()
    {
        // Every character in enum order. This is what characterIndex indexes.
        characters = (from Character c in Utilities.GetValues<Character>() select c).ToArray();
        availableCharacters = characters.Where(c => !BDynamicContentManager.CMSInfo.IsCharacterLocked(c)).ToArray();
        
        // Must follow the same order as the enum values. Its length is also the cycle size used by
        // the next and previous index properties.
        baseStats = new[]
        {
            DesignValues.Grizz.Stats,
            DesignValues.Ice.Stats,
            DesignValues.Panda.Stats,
            DesignValues.Gumball.Stats,
            DesignValues.Darwin.Stats,
            DesignValues.Anais.Stats,
            DesignValues.Penny.Stats,
            DesignValues.FourArms.Stats,
            DesignValues.Heatblast.Stats,
            DesignValues.XLR8.Stats,
            DesignValues.ShockRock.Stats
        };

        acquiredStats = new[]
        {
            PlayerManager.Instance.GrizzStats,
            PlayerManager.Instance.IceStats,
            PlayerManager.Instance.PandaStats,
            PlayerManager.Instance.GumballStats,
            PlayerManager.Instance.DarwinStats,
            PlayerManager.Instance.AnaisStats,
            PlayerManager.Instance.PennyStats,
            PlayerManager.Instance.FourArmsStats,
            PlayerManager.Instance.HeatblastStats,
            PlayerManager.Instance.XLR8Stats,
            PlayerManager.Instance.ShockRockStats
        };

        makePages();
    }

    /// <summary>
    /// Lays the dots in a row. The step is 2.2 bubble widths and the offset is (i - n/2) * step +
    /// 1.2 * width. With n=4 and width 10, the offsets are -32, -10, 12 and 34. The first dot
    /// reuses baseBubble and the others are clones of it.
    /// </summary>
    private void makePages()
    {
        int characterCount = availableCharacters.Length;
        pages = new Image[characterCount];
        Vector3 center = pageParent.transform.position;
        float parentWidth = pageParent.rect.width;
        float bubbleWidth = baseBubble.rect.width;
        float spacing = bubbleWidth * 1.2f;

        float indexHalfed = characterCount / 2f;
        for (int i = 0; i < characterCount; ++i)
        {
            float numerator = i - indexHalfed;
            Vector3 displacement = Vector3.right * (numerator * (bubbleWidth + spacing) + spacing);
            Image page = null;

            if (i == 0)
            {
                baseBubble.position = center + displacement;
                page = baseBubble.GetComponent<Image>();
            }
            else
            {
                RectTransform dot = Instantiate(baseBubble, pageParent, false);
                page = dot.gameObject.GetComponent<Image>();
                dot.position = center + displacement;
            }

            pages[i] = page;
        }
    }

    /// <summary>
    /// Lights the dot whose position matches the current character's place in availableCharacters.
    /// </summary>
    private void updatePageIndicator()
    {
        for (int i = 0; i < pages.Length; i++)
        {
            Image page = pages[i];
            Character currentCharacter = characters[characterIndex];
            int indexInAvailable = Utilities.IndexOf(availableCharacters, currentCharacter);
            if (i == indexInAvailable)
            {
                page.sprite = onSprite;
            }
            else
            {
                page.sprite = offSprite;
            }
        }
    }
    
    public void CycleBackward()
    {
        BBaseUI.PlayUISfx(CFUISfx.ButtonForward, 0.6f);
        int tempIndex = characterIndex;
        // Always steps at least once, and keeps stepping while the landed character is locked.
        do
        {
            characterIndex = previousCharacterIndex;
        } while (BDynamicContentManager.CMSInfo.IsCharacterLocked(CurrentCharacter));
        // Passes the old index so the previous model is removed when the drop finishes.
        notifyCharacterChange(tempIndex);
    }
    
    public void CycleForward()
    {
        BBaseUI.PlayUISfx(CFUISfx.ButtonForward, 0.6f);
        int tempIndex = characterIndex;
        do
        {
            characterIndex = nextCharacterIndex;
        } while (BDynamicContentManager.CMSInfo.IsCharacterLocked(CurrentCharacter));
        notifyCharacterChange(tempIndex);
    }

    private static int nextCharacterIndex
    {
        get
        {
            // Wraps around: with 11 entries, index 10 gives (11 + 11) % 11 = 0.
            return ((characterIndex + 1) + baseStats.Length) % baseStats.Length;
        }
    }

    private static int previousCharacterIndex
    {
        get
        {
            // Adding the length before the modulo keeps the result non-negative: index 0 gives (-1
            // + 11) % 11 = 10.
            return ((characterIndex - 1) + baseStats.Length) % baseStats.Length;
        }
    }

    public void onCharacterUnlock(Character _char)
    {
        int tempIndex = characterIndex;
        // Jumps straight to the newly unlocked character. notifyCharacterChange then saves it as
        // active.
        characterIndex = Utilities.GetIndex(_char);
        notifyCharacterChange(tempIndex);
    }
    
    private void checkIfSpecialItemBurst(bool _active)
    {
        specialOfferBurst.gameObject.SetActive(_active);
        // The burst and the double-XP offer are always shown or hidden together.
        xpDoubleOffer.gameObject.SetActive(_active);
    }

    private void checkIfItemIsSpecial(bool _active)
    {
        if (_active)
        {
            specialOfferSticker.gameObject.SetActive(true);
            specialOfferSticker.DOScale(1.0f, 0.30f).SetEase(Ease.OutBack);
        }
        else
        {
            // Shrinks the sticker first and deactivates it only after the shrink finishes.
            specialOfferSticker.DOScale(0.0f, 0.30f).SetEase(Ease.InBack).OnComplete(() =>
            {
                specialOfferSticker.gameObject.SetActive(false);
            });
        }
    }
}
