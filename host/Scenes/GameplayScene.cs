// The Gameplay scene: the player, cameras, HUD, touch controls, effect pools and the run's overlays;
// and the UI prefabs the run spawns (gift chest, prize machine, its confirm, equipped perks).
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class GameplayScene
{
    public static void Register()
    {
        // The scene and each prefab are registered as builder methods under the name or resource
        // path they are loaded by.
        Engine.RegisterScene("Gameplay", build);
        Engine.RegisterPrefab("Prefabs/UI/GiftOverlay", giftOverlay);
        Engine.RegisterPrefab("Prefabs/UI/WinAPrizeOverlay", winAPrizeOverlay);
        Engine.RegisterPrefab("Prefabs/UI/ConfirmPrizeMachineOverlay", confirmPrizeOverlay);
        Engine.RegisterPrefab("Prefabs/UI/EquippedPerksOverlay", equippedPerksOverlay);
    }

    /// <summary>
    /// The pause overlay and the player's BCharacterMove must both exist before hud is built,
    /// because the HUD's Pause button and touch handlers point at them.
    /// </summary>
    private static void build()
    {
        Transform root = Build.Go("Gameplay").transform;
        // This object carries only its tag and no components.
        Build.Go("GameManager", root).tag = "GameManager";
        Build.Add<BGameplaySleep>("GameplaySleep", root);
        Build.Add<BLevelProgress>("LevelProgress", root);
        // The tutorial manager's private field is set to 5 floors.
        Build.Set(Build.Add<BTutorialManager>("TutorialManager", root), "tutorialFloors", 5);
        BPartyDashAudio audio = Build.Add<BPartyDashAudio>("PartyDashAudio", root);
        audio.TurretBreakSound = Build.Clip("turret_break");
        audio.HealSound = Build.Clip("heal");
        audio.SecretRoomSound = Build.Clip("secret_room");
        // The pool is built first, before the level and the player.
        effectsPool(root);
        // The level (the map's parent, which the results tear down) holds the player and the stage.
        Transform level = Build.Go("Level", root).transform;
        BCharacterMove move = player(level);
        Camera cam = Build.Add<Camera>("Main Camera", root);
        cam.tag = "MainCamera";
        // An orthographic size is half the view height, so the camera shows 16 world units from
        // top to bottom.
        cam.orthographicSize = 8f;
        cam.gameObject.AddComponent<BCameraShake>();
        cam.gameObject.AddComponent<BCameraCreepAndFollow>();
        Build.Add<Camera>("UICamera", root).tag = "UICamera";
        Services.AddTo(root);
        // The stage goes under Level next to the player, so tearing down Level removes both.
        GameplayStage.AddTo(level);

        // The Overlays canvas comes before the HUD canvas so the pause overlay can be handed to
        // the HUD.
        Transform overlays = Build.Canvas("Overlays", root).transform;
        BPauseOverlay pause = pauseOverlay(overlays);
        hud(Build.Canvas("HUD", root).transform, move, pause);
        results(overlays);
        levelEnd(overlays);
        perkStation(overlays);
        gearAcquired(overlays);
        // The "Confirm" prefix names the dialog's texts ConfirmHeader and ConfirmBody. This keeps
        // them apart from the plain Header and Body names used in other dialogs.
        Build.ConfirmOverlay(overlays, "Confirm");
    }

    private static BCharacterMove player(Transform _root)
    {
        GameObject go = Build.Go("Player", _root);
        go.tag = "Player";
        go.layer = LayerMask.NameToLayer("Player");
        // The body can't rotate. Turning happens on the Spin child, which is given to
        // BCharacterMove as reboundSpinObject.
        go.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
        go.AddComponent<BPlayerAgent>();
        go.AddComponent<BGroundedState>();
        go.AddComponent<BDirectionFace>();
        go.AddComponent<BReboundDash>();
        go.AddComponent<BDashDamage>();
        BCharacterMove move = go.AddComponent<BCharacterMove>();
        // The hierarchy runs Player, then Spin, then Art. Turning Spin turns only the art, while
        // the Body and Hitbox colliders are direct children of Player and stay level.
        Transform spin = Build.Go("Spin", go.transform).transform;
        GameObject art = Build.Go("Art", spin);
        art.AddComponent<Animator>();
        art.AddComponent<SkeletonAnimator>();
        art.AddComponent<MeshRenderer>();
        art.AddComponent<BSpineEquipmentAttacher>();
        PolygonCollider2D body = Build.Add<PolygonCollider2D>("Body", go.transform);
        // The 1.2 height centred 0.6 up spans y 0 to 1.2, so the body's bottom edge is the
        // player's origin.
        body.size = new Vector2(0.8f, 1.2f);
        body.offset = new Vector2(0f, 0.6f);
        BoxCollider2D hitbox = Build.Add<BoxCollider2D>("Hitbox", go.transform);
        // As a trigger, the hitbox detects overlaps without pushing. The 0.9x0.7 box centred at
        // (0.1, 0.6) spans x -0.35 to 0.55 and y 0.25 to 0.95.
        hitbox.isTrigger = true;
        hitbox.size = new Vector2(0.9f, 0.7f);
        hitbox.offset = new Vector2(0.1f, 0.6f);
        hitbox.gameObject.AddComponent<BPlayerDealDamageHitbox>();
        Build.Set(move, "reboundSpinObject", spin);
        // These are the move component's landing, dash and shot sounds. normalDashes holds two
        // dash clips.
        Build.Set(move, "data", new PlayerAgentData
        {
            anvilLand = Build.Clip("anvil_land"),
            normalLand = Build.Clip("land"),
            dashHit = Build.Clip("dash_hit"),
            iceDash = Build.Clip("ice_dash"),
            wingsDash = Build.Clip("wings_dash"),
            normalDashes = new[] { Build.Clip("dash_1"), Build.Clip("dash_2") },
            paintballShots = new[] { Build.Clip("paintball_shot") },
        });
        return move;
    }

    /// <summary>
    /// The pools' prefabs by BEffectsPool field name, made once: every stage reloads the scene.
    /// </summary>
    private static Dictionary<string, GameObject> effectPrefabs;

    private static void effectsPool(Transform _root)
    {
        BEffectsPool pool = Build.Add<BEffectsPool>("EffectsPool", _root);
        // The null check makes the prefabs only once. Later builds of the scene skip straight to
        // handing the stored prefabs to the new pool.
        if (effectPrefabs == null)
        {
            effectPrefabs = new Dictionary<string, GameObject>();
            // Each effect name plus "Prefab" is the pool's field name, so "dashPath" becomes
            // dashPathPrefab. Every foreach pass has its own name variable, so each lambda builds
            // its own effect.
            foreach (string name in new[] { "dashPath", "dashTrail", "landDust", "stopDust", "hit1", "hit2", "poof", "wallBreak", "crateBreak", "cardboardBoxBreak", "lobsterBreak", "vaseBreak", "trashCanBreak", "iceBreak", "iceBlock", "iceDashPath" })
            {
                // Each of these effects is a Spine figure with one animation, named "animation",
                // lasting 0.3 seconds.
                effectPrefabs[name + "Prefab"] = Engine.CreatePrefab(() => spine(name, null, "animation", 0.3f).gameObject);
            }

            foreach (string name in new[] { "paintball", "crateShard", "cardboardShard", "vaseShard", "lobsterShard", "trashShard", "iceShard", "wallShard" })
            {
                effectPrefabs[name + "Prefab"] = Engine.CreatePrefab(() =>
                {
                    // The paintball and all the shards share one shape: a solid 0.3 box on the
                    // PlayerProjectile layer, with no gravity.
                    GameObject shot = body(name, "PlayerProjectile", 0f, false);
                    shot.AddComponent<BPaintball>();
                    shot.AddComponent<tk2dSprite>();
                    return shot;
                });
            }

            // Both projectiles use BSlimeProjectile. Only the slime shot has gravity; the turret
            // shot's scale of 0 leaves it unpulled.
            effectPrefabs["slimeProjectilePrefab"] = Engine.CreatePrefab(() => projectile("slimeProjectile", 1f));
            effectPrefabs["turretProjectilePrefab"] = Engine.CreatePrefab(() => projectile("turretProjectile", 0f));
            effectPrefabs["iceDashPfxPrefab"] = Engine.CreatePrefab(() => Build.Add<CFX_AutoDestructShuriken>("iceDashPfx").gameObject);
            // The coin sits on the OnlyHitPlayer layer and is a trigger.
            effectPrefabs["coinDropPrefab"] = Engine.CreatePrefab(() => body("coinDrop", "OnlyHitPlayer", 0f, true).AddComponent<BCoin>().gameObject);
            effectPrefabs["lineOfFirePrefab"] = Engine.CreatePrefab(() => body("lineOfFire", "PlayerProjectile", 0f, true).AddComponent<BLineOfFireBox>().gameObject);
            effectPrefabs["bombExplodePrefab"] = Engine.CreatePrefab(() => spine("bombExplode", null, "animation", 0.5f).gameObject.AddComponent<BBombExplode>().gameObject);
        }

        // This runs on every build. Each stored prefab goes into the fresh pool's field of the
        // same name, and a key the pool lacks throws MissingFieldException.
        foreach (KeyValuePair<string, GameObject> prefab in effectPrefabs)
        {
            Build.Set(pool, prefab.Key, prefab.Value);
        }
    }

    private static GameObject body(string _name, string _layer, float _gravity, bool _trigger)
    {
        GameObject go = Build.Go(_name);
        go.layer = LayerMask.NameToLayer(_layer);
        go.AddComponent<Rigidbody2D>().gravityScale = _gravity;
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        // Every body made here uses a 0.3x0.3 box. Only the trigger flag, layer and gravity vary.
        box.size = new Vector2(0.3f, 0.3f);
        box.isTrigger = _trigger;
        return go;
    }

    /// <summary>
    /// A projectile is given no layer. Its 0.4 box is always a trigger.
    /// </summary>
    private static GameObject projectile(string _name, float _gravity)
    {
        GameObject go = Build.Go(_name);
        go.AddComponent<Rigidbody2D>().gravityScale = _gravity;
        go.AddComponent<BSlimeProjectile>();
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.4f, 0.4f);
        box.isTrigger = true;
        return go;
    }

    /// <summary>
    /// A Spine figure whose animations (name, seconds, name, seconds, ...) last as given; the first
    /// is its default animation.
    /// </summary>
    private static SkeletonAnimation spine(string _name, Transform _parent, params object[] _animations)
    {
        SkeletonAnimation anim = Build.Add<SkeletonAnimation>(_name, _parent);
        // Even positions hold names and odd positions hold seconds. For example, ("Idle", 1f,
        // "End", 0.5f) gives names [Idle, End] and durations [1, 0.5].
        anim.animationNames = _animations.Where((a, i) => i % 2 == 0).Cast<string>().ToArray();
        // Cast<float> needs real float arguments. A boxed int such as 1 throws
        // InvalidCastException.
        anim.animationDurations = _animations.Where((a, i) => i % 2 == 1).Cast<float>().ToArray();
        // The first name is the default animation. With no arguments, names is empty and this
        // index throws.
        anim.initialAnimation = anim.animationNames[0];
        anim.gameObject.AddComponent<MeshRenderer>();
        return anim;
    }

    private static void hud(Transform _hud, BCharacterMove _move, BPauseOverlay _pause)
    {
        BHealthUI health = Build.Add<BHealthUI>("Hearts", _hud);
        // One heart image, plus full, half and empty sprites for BHealthUI to choose from.
        Build.Set(health, "heartImage", Build.Image("Heart", health.transform));
        Build.Set(health, "fullHeartSprite", Build.Sprite("heart_full"));
        Build.Set(health, "halfHeartSprite", Build.Sprite("heart_half"));
        Build.Set(health, "emptyHeartSprite", Build.Sprite("heart_empty"));
        Build.Text("Score", _hud).gameObject.AddComponent<BScoreUI>();
        // This is the second BScoreUI. Setting its bestScore field makes it the best-score
        // display, unlike the plain Score text.
        Build.Set(Build.Text("BestScore", _hud).gameObject.AddComponent<BScoreUI>(), "bestScore", true);
        GameObject coins = Build.Ui("Coins", _hud);
        coins.AddComponent<CanvasGroup>();
        // The coin text is nested two levels down, under CoinBadge inside Coins.
        Build.Set(coins.AddComponent<BCoinUI>(), "coinCount", Build.Text("CoinCount", Build.Ui("CoinBadge", coins.transform).transform));
        BComboMeter combo = Build.Ui("ComboMeter", _hud, 600, 40).AddComponent<BComboMeter>();
        Build.Set(combo, "slider", Build.Ui("ComboSlider", combo.transform, 600, 40).AddComponent<Slider>());
        Build.Set(combo, "comboStartSound", Build.Clip("combo_start"));
        Build.Set(combo, "comboEndSound", Build.Clip("combo_end"));
        Build.Set(combo, "comboMusic", Build.Clip("combo_music", 30f));
        Build.Button("Pause", _hud, _pause, "Pause");

        BTouchInputManager touch = Build.Add<BTouchInputManager>("TouchControls", _hud);
        // Each tuple gives a control name, the method its press calls on the player, and whether
        // its release calls OnInputReleased. Left and Right send a release; Dash gets an empty
        // release event. The array order is Left, Right, Dash.
        Build.Set(touch, "buttonGraphics", new[] { ("Left", "OnInputLeft", true), ("Right", "OnInputRight", true), ("Dash", "OnAttackButtonInput", false) }.Select(b =>
        {
            Image image = Build.Image(b.Item1, touch.transform);
            BButtonTemplatePointerHandler handler = image.gameObject.AddComponent<BButtonTemplatePointerHandler>();
            // The events go to BButtonTemplatePointerHandler, so the host's "down Left" and "up
            // Left" commands reach the player through them.
            Build.Set(handler, "pointerDown", pointerEvent(_move, b.Item2));
            Build.Set(handler, "pointerUp", pointerEvent(b.Item3 ? _move : null, "OnInputReleased"));
            return (Graphic)image;
        }).ToArray());
    }

    private static EventTrigger.TriggerEvent pointerEvent(Object _target, string _method)
    {
        EventTrigger.TriggerEvent e = new EventTrigger.TriggerEvent();
        // A null target leaves the event with no listener, so invoking it does nothing.
        if (_target != null)
        {
            e.AddPersistentListener(_target, _method);
        }

        return e;
    }

    private static BPauseOverlay pauseOverlay(Transform _parent)
    {
        BPauseOverlay pause = Build.Add<BPauseOverlay>("PauseOverlay", _parent);
        Transform c = Build.Frame(pause);
        // Resume, Restart and Quit each give a button the same name as the method it calls.
        foreach (string method in new[] { "Resume", "Restart", "Quit" })
        {
            Build.Button(method, c, pause, method);
        }

        Build.Button("Perks", c, pause, "Info");
        Build.Button("Debug", c, pause, "LaunchDebug");
        // The debug menu is placed under the Overlays canvas beside the pause overlay, not inside
        // its panel.
        BootScenes.DebugOverlay(_parent);
        // The pause overlay keeps the buttons' Image components rather than the Buttons
        // themselves.
        Build.Set(pause, "musicButton", Build.Button("Music", c, pause, "ToggleMusicMute").GetComponent<Image>());
        Build.Set(pause, "sfxButton", Build.Button("Sfx", c, pause, "ToggleSfxMute").GetComponent<Image>());
        Build.Set(pause, "actionImage", Build.Button("InvisibleButtons", c, pause, "ToggleInvisibleButton").GetComponent<Image>());
        Build.Set(pause, "coinCount", Build.Text("PauseCoins", c));
        Build.Set(pause, "scoreCount", Build.Text("PauseScore", c));
        Build.Set(pause, "bestScoreCount", Build.Text("PauseBest", c));
        return pause;
    }

    private static void results(Transform _parent)
    {
        BResultsOverlay results = Build.Add<BResultsOverlay>("ResultsOverlay", _parent);
        Transform c = Build.Frame(results);
        Button ad = Build.Button("AdGift", c, results, "AdGift");
        Build.Set(results, "watchAdButton", ad);
        // The coin and prize icons on the ad button both start hidden.
        Build.Set(results, "watchAdCurrencyImage", Build.Image("AdCoins", ad.transform, false).gameObject);
        Build.Set(results, "watchAdGiftImage", Build.Image("AdPrize", ad.transform, false).gameObject);
        Button gift = Build.Button("FreeGift", c, results, "FreeGift");
        Build.Set(results, "freeGiftButton", gift);
        Build.Set(results, "freeGiftCountdownText", Build.Text("FreeGiftCountdown", gift.transform, "", false));
        Build.Set(results, "freeGiftText", Build.Text("FreeGiftReady", gift.transform, "Free Gift!", false));
        Build.Set(results, "freeGiftIcon", Build.Image("FreeGiftIcon", gift.transform, false).gameObject);
        Button prize = Build.Button("PrizeMachine", c, results, "PrizeMachine");
        // The prize button starts non-interactable. Tap skips it and show lists it as "(disabled)"
        // until something sets interactable to true.
        prize.interactable = false;
        Build.Set(results, "winAPrizeButton", prize);
        GameObject remaining = Build.Ui("PrizeRemaining", prize.transform);
        Build.Text("PrizeRemainingText", remaining.transform);
        Build.Set(results, "prizeRemainingBlock", remaining);
        Build.Set(results, "prizeAvailableBlock", Build.Text("PrizeAvailable", prize.transform, "Prize Machine!", false).gameObject);
        // One coin text is shared by the results overlay and a separate BCoinUI.
        TextMeshProUGUI coins = Build.Text("ResultsCoins", Build.Ui("ResultsCoinBadge", c).transform);
        Build.Set(results, "coinCount", coins);
        Build.Set(Build.Add<BCoinUI>("ResultsCoinUI", c), "coinCount", coins);
        Build.Set(results, "scoreCount", Build.Text("ResultsScore", c));
        Build.Set(results, "bestScoreCount", Build.Text("ResultsBest", c));
        Build.Set(results, "charNameText", Build.Text("CharacterName", c));
        Build.Set(results, "xpSlider", Build.Ui("XPBar", c, 600, 40).AddComponent<Slider>());
        Build.Set(results, "levelText", Build.Text("Level", c));
        Build.Set(results, "hasPtsIndicator", Build.Text("StatPoints", c, "", false));
        Build.Set(results, "levelProgressHeader", Build.Text("StageReached", c));
        Slider stages = Build.Ui("StageProgress", c, 800, 40).AddComponent<Slider>();
        Build.Set(results, "levelProgressSlider", stages);
        Build.Set(results, "levelProgressSliderKnobImage", Build.Image("StageKnob", stages.transform));
        // There is one placeholder head sprite per Character enum name, in declaration order.
        Build.Set(results, "charHeadSprites", System.Enum.GetNames(typeof(Character)).Select(Build.Sprite).ToArray());
        // The three nodes switch on at 11%, 44% and 74% of the stage slider. Each starts with its
        // off image shown and its on image hidden.
        foreach (float at in new[] { 0.11f, 0.44f, 0.74f })
        {
            BLevelProgressNode node = Build.Add<BLevelProgressNode>("StageNode", stages.transform);
            Build.Set(node, "percentToTurnOn", at);
            Build.Set(node, "offImage", Build.Image("StageOff", node.transform).gameObject);
            Build.Set(node, "onImage", Build.Image("StageOn", node.transform, false).gameObject);
            Build.Set(node, "levelProgressSlider", stages);
        }

        // The WatchCN group starts inactive, so its button can't be tapped until the group is
        // turned on.
        GameObject cn = Build.Ui("WatchCNGroup", c, 100, 100, false);
        Build.Button("WatchCN", cn.transform, results, "WatchCN");
        Build.Set(results, "watchCNParent", cn);
        Build.Set(results, "resultsMusic", Build.Clip("results_music", 60f));
        Build.Set(results, "scoreTickSound", Build.Clip("score_tick", 0.05f));
        Build.Set(results, "newBestScoreSound", Build.Clip("new_best"));
        Build.Set(results, "xpFillSound", Build.Clip("xp_fill", 1.5f));
        Build.Set(results, "levelUpSound", Build.Clip("level_up"));
        Build.Button("Replay", c, results, "Replay");
        Build.Button("Continue", c, results, "Continue");
    }

    private static Sprite[] perkSprites()
    {
        // There is one sprite per perk, in the same order as PerkItems.
        return ShopItemInventory.PerkItems.Select(p => Build.Sprite(p.Name)).ToArray();
    }

    /// <summary>
    /// The perk-choice group shared by the level-end and perk-station overlays (choices, reroll,
    /// info and close, named with _prefix), also the piece that slides in.
    /// </summary>
    private static Transform perkChoice(BBaseOverlay _overlay, string _prefix)
    {
        // The group is a child of the frame's container, so g.parent is that container.
        Transform g = Build.Ui(_prefix + "Perks", Build.Frame(_overlay)).transform;
        Build.Set(_overlay, "selectedPerkName", Build.Text(_prefix + "PerkName", g));
        Build.Set(_overlay, "selectedPerkDesc", Build.Text(_prefix + "PerkDescription", g));
        for (int i = 1; i <= 3; i++)
        {
            // The three choice buttons have no click listeners. They are named with the prefix,
            // for example LevelEndChoice2.
            Build.Set(_overlay, "choice" + i, Build.Button(_prefix + "Choice" + i, g, null, null));
        }

        Build.Set(_overlay, "reroll", Build.Button(_prefix + "Reroll", g, _overlay, "Reroll"));
        Build.Set(_overlay, "perkSprites", perkSprites());
        Build.Set(_overlay, "piecesToAnimate", new[] { g.gameObject });
        Build.Button(_prefix + "Info", g, _overlay, "Info");
        Build.Button(_prefix + "Close", g, _overlay, "Close");
        return g;
    }

    private static void levelEnd(Transform _parent)
    {
        BLevelEndOverlay end = Build.Add<BLevelEndOverlay>("LevelEndOverlay", _parent);
        Transform g = perkChoice(end, "LevelEnd");
        // The header and the no-perks text sit in the container beside the perk group, so hiding
        // the group leaves them visible.
        Build.Set(end, "stageHeader", Build.Text("StageCleared", g.parent));
        Build.Set(end, "hasPerksGroup", g.gameObject);
        // The no-perks text starts inactive.
        Build.Set(end, "noPerksGroup", Build.Text("NoPerks", g.parent, "No perks left!", false).gameObject);
    }

    private static void perkStation(Transform _parent)
    {
        // The perk station gets only the shared perk group, with no stage header or no-perks text.
        perkChoice(Build.Add<BPerkStationOverlay>("PerkStationOverlay", _parent), "Station");
    }

    private static void gearAcquired(Transform _parent)
    {
        BGearAcquiredOverlay gear = Build.Add<BGearAcquiredOverlay>("GearAcquiredOverlay", _parent);
        Transform c = Build.Frame(gear);
        Build.Set(gear, "header", Build.Text("GearName", c));
        Build.Set(gear, "body", Build.Text("GearDescription", c));
        Build.Set(gear, "piecesToAnimate", new[] { c.gameObject });
        Build.Button("GearEquipNow", c, gear, "EquipNow");
        Build.Button("GearClose", c, gear, "Close");
    }

    /// <summary>
    /// A root canvas for an overlay prefab, with the overlay component on it and its frame filled.
    /// </summary>
    private static T overlayPrefab<T>(string _name, out Transform _container) where T : BBaseOverlay
    {
        // Every prefab overlay is its own parentless root canvas.
        T overlay = Build.Canvas(_name).gameObject.AddComponent<T>();
        _container = Build.Frame(overlay);
        return overlay;
    }

    private static RectTransform animatedButton(string _name, Transform _parent, Object _target, string _method, bool _active)
    {
        Button button = Build.Button(_name, _parent, _target, _method, _active);
        // An Animator is added to the button, unlike a plain Build.Button.
        button.gameObject.AddComponent<Animator>();
        return (RectTransform)button.transform;
    }

    private static GameObject giftOverlay()
    {
        BGiftOverlay gift = overlayPrefab<BGiftOverlay>("GiftOverlay", out Transform c);
        // Idle lasts 1 s and End lasts 0.5 s.
        Build.Set(gift, "starsSpineAnim", spine("Stars", c, "Idle", 1f, "End", 0.5f));
        SkeletonAnimation chest = spine("Chest", c, "Idle", 1f, "Click", 1f);
        // The chest starts hidden.
        chest.gameObject.SetActive(false);
        Build.Set(gift, "chestSpineAnim", chest);
        Build.Set(gift, "openChestButton", Build.Button("OpenChest", c, gift, "OnGiftOpened"));
        GameObject gold = Build.Ui("GoldReward", c, 100, 100, false);
        Build.Set(gift, "goldRewardGroup", gold);
        Build.Set(gift, "goldAmountText", Build.Text("GoldAmount", gold.transform));
        GameObject item = Build.Ui("ItemReward", c, 100, 100, false);
        Build.Set(gift, "itemRewardGroup", item);
        Build.Set(gift, "itemDisplayName", Build.Text("ItemName", item.transform));
        Build.Set(gift, "itemDescription", Build.Text("ItemDescription", item.transform, "", false));
        Build.Set(gift, "itemImage", Build.Image("ItemImage", item.transform));
        Build.Set(gift, "purchasePfx", Build.Go("PurchasePfx", c, false));
        // Continue and Equip start inactive.
        Build.Set(gift, "continueButton", animatedButton("GiftContinue", c, gift, "OnContinue", false));
        Build.Set(gift, "equipButton", animatedButton("EquipNow", c, gift, "OnEquipNow", false));
        Build.Set(gift, "giftDropSound", Build.Clip("gift_drop"));
        Build.Set(gift, "giftOpenSound", Build.Clip("gift_open"));
        Build.Set(gift, "hatSprites", ShopItemInventory.HatItems.Select(h => Build.Sprite(h.Name)).ToArray());
        Build.Set(gift, "perkSprites", perkSprites());
        GameObject cn = Build.Ui("WatchCNGroup", c, 100, 100, false);
        Build.Button("WatchCN", cn.transform, gift, "WatchCN");
        Build.Set(gift, "watchCNParent", cn);
        return gift.gameObject;
    }

    private static GameObject winAPrizeOverlay()
    {
        BWinAPrizeOverlay prize = overlayPrefab<BWinAPrizeOverlay>("WinAPrizeOverlay", out Transform c);
        // The prize machine has three animations of 1 s each, with Idle as the default.
        Build.Set(prize, "spineAnim", spine("PrizeMachineSpine", c, "Idle", 1f, "Press", 1f, "Idle2", 1f));
        Build.Set(prize, "button", animatedButton("BuyPrize", c, prize, "PurchaseButton", true));
        Build.Set(prize, "leaveButton", animatedButton("LeavePrize", c, prize, "ClosePrizeMachine", true));
        Build.Set(prize, "purchaseSound", Build.Clip("purchase"));
        Build.Set(prize, "stationIdleSound", Build.Clip("station_idle", 5f));
        Build.Set(prize, "stationOpenSound", Build.Clip("station_open"));
        // A single price text fills this array.
        Build.Set(prize, "priceTexts", new[] { Build.Text("PrizePrice", c) });
        return prize.gameObject;
    }

    private static GameObject confirmPrizeOverlay()
    {
        BConfirmPrizeMachineOverlay confirm = overlayPrefab<BConfirmPrizeMachineOverlay>("ConfirmPrizeMachineOverlay", out Transform c);
        // Like the scene's confirm dialog, these buttons are built with no click listeners.
        Build.Set(confirm, "confirm", Build.Button("ConfirmPrize", c, null, null));
        Build.Set(confirm, "cancel", Build.Button("CancelPrize", c, null, null));
        Build.Set(confirm, "costText", Build.Text("PrizeCost", c));
        return confirm.gameObject;
    }

    private static GameObject equippedPerksOverlay()
    {
        BEquippedPerksOverlay perks = overlayPrefab<BEquippedPerksOverlay>("EquippedPerksOverlay", out Transform c);
        Build.Set(perks, "cancel", Build.Button("ClosePerks", c, null, null));
        // One image per perk, named after it, all in the container.
        Build.Set(perks, "perkImages", ShopItemInventory.PerkItems.Select(p => Build.Image(p.Name, c)).ToArray());
        return perks.gameObject;
    }
}
