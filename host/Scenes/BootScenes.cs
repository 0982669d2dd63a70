// The scenes before play: boot, Story, banner, Title, Credits, Instructions.
// Story is where first-time players land: the agreement overlay, with a BTitleScene for its legal
// pages. Accept goes on to Custom_ToS.nextScene = Instructions (Custom_ToS says it leads to play),
// whose tap goes to Gameplay. banner, where later launches land, is a full-screen banner whose
// tap goes on to Title through Custom_ToS. Nothing in the code loads the instructions screen by
// name, so it is named "Instructions" and reached from the agreement: in Story, or on Title after
// a reset.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class BootScenes
{
    /// <summary>
    /// The same string is the registered scene name and the agreement's nextScene, so the two
    /// always match.
    /// </summary>
    public const string Instructions = "Instructions";
    public const string PrivacyURL = "https://legal.example/privacy-policy";
    public const string TermsURL = "https://legal.example/terms-of-use";

    public static void Register()
    {
        // Each name is the string a scene load or a Custom_ToS.nextScene must use. "Story" and
        // "banner" are reached only through names given elsewhere, never through these constants.
        Engine.RegisterScene(HostGame.BootScene, boot);
        Engine.RegisterScene("Story", story);
        Engine.RegisterScene("banner", banner);
        Engine.RegisterScene("Title", title);
        Engine.RegisterScene("Credits", credits);
        Engine.RegisterScene(Instructions, instructions);
    }

    private static void boot()
    {
        // The App object holds the app-wide managers and the shared services. It is built in the
        // boot scene, before any other scene exists.
        GameObject app = Build.Go("App");
        app.AddComponent<BDataLoader>();
        app.AddComponent<BAppInit>();
        app.AddComponent<BDynamicContentManager>();
        app.AddComponent<BSponsorshipManager>();
        Services.AddTo(app.transform);

        Transform root = Build.Canvas("Boot").transform;
        // The video covers the whole 1080x1920 canvas. Its end event is wired to the flow manager
        // by method name, as a scene's persistent listener would be.
        CnVideo video = Build.Ui("CnVideo", root, 1080, 1920).AddComponent<CnVideo>();
        Build.Text("Label", video.transform, "CN intro video");
        BBootupFlowManager flow = Build.Add<BBootupFlowManager>("BootupFlow", root);
        video.ended.AddPersistentListener(flow, "OnCnVidEnded");
        // Every splash starts inactive and is labelled with its own name, so "show" tells which
        // one the flow has turned on.
        flow.CFSplash = splash("CFSplash", root);
        flow.TMSSplash = splash("TMSSplash", root);
        flow.AdDisclaimer = splash("AdDisclaimer", root);
        // Skip starts inactive. Its click calls SkipToNext on the flow and also stops the video,
        // so a skipped video never sends its end event later.
        Button skip = Build.Button("Skip", root, flow, "SkipToNext", false);
        skip.onClick.AddPersistentListener(video, "Stop");
        flow.SkipButton = skip.gameObject;
    }

    private static GameObject splash(string _name, Transform _parent)
    {
        // An inactive image with a text child holding the same name.
        GameObject go = Build.Image(_name, _parent, false).gameObject;
        Build.Text("Label", go.transform, _name);
        return go;
    }

    private static void story()
    {
        // Story has no Play or Options buttons. Its BTitleScene exists only to give the
        // agreement's legal buttons their page addresses.
        Transform root = Build.Canvas("Story").transform;
        Build.Add<BAppEventListener>("AppEventListener", root);
        legalOverlay(root, titleScene(root));
    }

    /// <summary>
    /// The agreement, beside the BTitleScene that opens its legal pages. Accept goes on to the
    /// instructions screen.
    /// </summary>
    private static void legalOverlay(Transform _root, BTitleScene _title)
    {
        // Frame puts in the dark backdrop and the container panel. Header, body and the three
        // buttons all sit in that panel.
        BFirsttimeLegalOverlay overlay = Build.Ui("LegalOverlay", _root).AddComponent<BFirsttimeLegalOverlay>();
        Transform panel = Build.Frame(overlay);
        Build.Text("Header", panel, "Terms of Use and Privacy Policy");
        Build.Text("Body", panel, "Please read and accept the Terms of Use and the Privacy Policy to play.");
        overlay.TitleOverlay = _title;
        // The Custom_ToS sits on the overlay's own object, and its nextScene sets where Accept
        // leads.
        overlay.cToS = overlay.gameObject.AddComponent<Custom_ToS>();
        overlay.cToS.nextScene = Instructions;
        Build.Button("Accept", panel, overlay, "Accept");
        Build.Button("PrivacyPolicy", panel, overlay, "OpenPrivacyPolicy");
        Build.Button("TermsOfUse", panel, overlay, "OpenTermsOfUse");
    }

    private static void banner()
    {
        // The Continue button covers the whole screen and is active from the start, so any tap on
        // the banner moves on to Title.
        Transform root = Build.Canvas("banner").transform;
        Build.Add<BAppEventListener>("AppEventListener", root);
        Build.Image("Banner", root);
        Custom_ToS next = Build.Add<Custom_ToS>("Next", root);
        next.nextScene = "Title";
        fullScreenButton("Continue", root, next, "NextLevel", true);
    }

    private static void title()
    {
        Transform root = Build.Canvas("Title").transform;
        Build.Image("Logo", root);
        // The Play and Options buttons, the options overlay and any agreement all share this one
        // BTitleScene.
        BTitleScene scene = titleScene(root);
        Build.Add<BAppEventListener>("AppEventListener", root);
        Build.Button("Play", root, scene, "OnPlay");
        Build.Button("Options", root, scene, "OnOptions");
        options(root, scene);
        Build.ConfirmOverlay(root);
        DebugOverlay(root);
        // This is checked each time Title is built. The agreement overlay is added only while
        // HasSeenAgreement is false, and it is added last, so it sits above everything else on the
        // canvas.
        if (!BTitleScene.HasSeenAgreement) legalOverlay(root, scene);
    }

    private static BTitleScene titleScene(Transform _root)
    {
        BTitleScene scene = Build.Add<BTitleScene>("TitleScene", _root);
        // Set finds the field by name across BTitleScene and its base types. If the name is wrong,
        // it throws MissingFieldException while the scene is being built.
        Build.Set(scene, "privacyPolicyURL", PrivacyURL);
        Build.Set(scene, "termsOfUseURL", TermsURL);
        return scene;
    }

    private static void options(Transform _root, BTitleScene _title)
    {
        // The options overlay is its own canvas nested under the root. Two full-size panels share
        // its container: the main options and the settings.
        BOptionsAndSettingsOverlay o = Build.Canvas("OptionsOverlay", _root).gameObject.AddComponent<BOptionsAndSettingsOverlay>();
        o.TitleOverlay = _title;
        Transform container = Build.Frame(o);

        Transform main = Build.Ui("OptionsPanel", container, 1080, 1920).transform;
        Build.Set(o, "optionsOverlay", main);
        Build.Set(o, "settingsButton", button("Settings", main, o, "OnSettings"));
        Build.Set(o, "rateUsButton", button("RateUs", main, o, "OnRateUs"));
        Build.Set(o, "achievementButton", button("Achievements", main, o, "OnCheevos"));
        Build.Set(o, "leaderboardButton", button("Leaderboards", main, o, "OnLeaderboards"));
        Build.Set(o, "creditsButton", button("Credits", main, o, "OnCredits"));
        button("CloseOptions", main, o, "OnCloseOptions");

        Transform settings = Build.Ui("SettingsPanel", container, 1080, 1920).transform;
        Build.Set(o, "settingsOverlay", settings);
        Button music = Build.Button("Music", settings, o, "OnToggleMusicMute");
        Build.Set(o, "musicButton", music);
        Build.Set(o, "musicSprite", Build.Image("MusicIcon", music.transform));
        Button sfx = Build.Button("Sfx", settings, o, "OnToggleSfxMute");
        Build.Set(o, "sfxButton", sfx);
        Build.Set(o, "sfxSprite", Build.Image("SfxIcon", sfx.transform));
        Build.Set(o, "resetDataButton", button("ResetData", settings, o, "OnResetData"));
        Build.Set(o, "restoreButton", button("Restore", settings, o, "OnRestorePurchases"));
        RectTransform notifications = button("Notifications", settings, o, "OnNotifications");
        Build.Set(o, "notificaionButton", notifications);
        // The notifications button's only label is the single entry in this array.
        Build.Set(o, "notificationTexts", new[] { Build.Text("Label", notifications) });
        Build.Set(o, "versionText", Build.Text("Version", settings));
        button("TermsOfUse", settings, o, "OnTermsOfUse");
        button("PrivacyPolicy", settings, o, "OnPrivacyPolicy");
        button("Debug", settings, o, "OnDebug");
        button("CloseSettings", settings, o, "OnCloseSettings");
    }

    private static RectTransform button(string _name, Transform _parent, Object _target, string _method)
    {
        // The cast holds because Build.Ui always adds a RectTransform to the object.
        return (RectTransform)Build.Button(_name, _parent, _target, _method).transform;
    }

    /// <summary>
    /// The debug menu (opened from the options here, from the pause overlay in Gameplay).
    /// </summary>
    public static BDebugOverlay DebugOverlay(Transform _root)
    {
        // The method is public so the Gameplay pause overlay can build the same debug menu. Each
        // call makes a new one under the root it is given.
        BDebugOverlay debug = Build.Ui("DebugOverlay", _root).AddComponent<BDebugOverlay>();
        Transform panel = Build.Frame(debug);
        Build.Set(debug, "flagsText", Build.Text("Flags", panel));
        Build.Button("FreeGift", panel, debug, "ToggleFreeGift");
        Build.Button("HideSDKLogs", panel, debug, "ToggleSDKLogs");
        Build.Button("CloseDebug", panel, debug, "Close");
        return debug;
    }

    private static void credits()
    {
        Transform root = Build.Canvas("Credits").transform;
        Build.Add<BAppEventListener>("AppEventListener", root);
        // At 2048 units, the scroll object is taller than the 1920-unit canvas, so part of it
        // starts off screen.
        GameObject scroll = Build.Ui("CreditScroll", root, 1080, 2048);
        scroll.AddComponent<BCreditsScene>();
        BCreditTextScroll text = scroll.AddComponent<BCreditTextScroll>();
        // Each credit element is a prefab made from a builder with no parent. BCreditTextScroll
        // receives these prefabs through its private fields.
        Build.Set(text, "header1Prefab", Engine.CreatePrefab(() => Build.Text("Header1", null).gameObject));
        Build.Set(text, "header2Prefab", Engine.CreatePrefab(() => Build.Text("Header2", null).gameObject));
        Build.Set(text, "normalTextPrefab", Engine.CreatePrefab(() => Build.Text("Line", null).gameObject));
        Build.Set(text, "gameLogoPrefab", Engine.CreatePrefab(() => Build.Image("GameLogo", null).gameObject));
        Build.Set(text, "devLogosPrefab", Engine.CreatePrefab(() => Build.Image("DevLogos", null).gameObject));
        Build.Set(text, "cnLogoPrefab", Engine.CreatePrefab(() => Build.Image("CNLogo", null).gameObject));
        Build.Set(text, "scrollSpeed", 100f);
        Build.Set(text, "creditsMusic", Build.Clip("credits_music", 60f));
        // Exit is wired to the text scroller rather than to BCreditsScene.
        Build.Button("Exit", root, text, "ExitCredits");
    }

    private static void instructions()
    {
        Transform root = Build.Canvas(Instructions).transform;
        Build.Add<BAppEventListener>("AppEventListener", root);
        Build.Image("HowToPlay", root);
        BInstructionsScene scene = Build.Add<BInstructionsScene>("InstructionsScene", root);
        // The Next button starts inactive and the scene keeps it in FullScreenNextButton. Tap only
        // finds active buttons, so "tap Next" fails until that object is turned on.
        scene.FullScreenNextButton = fullScreenButton("Next", root, scene, "ProgressToNextScene", false);
    }

    /// <summary>
    /// A screen-sized button with an invisible hit area.
    /// </summary>
    private static GameObject fullScreenButton(string _name, Transform _parent, Object _target, string _method, bool _active)
    {
        // The hit area fills the screen. BNonDrawingGraphic takes the place of the Image that
        // Build.Button would add, so nothing is drawn.
        GameObject go = Build.Ui(_name, _parent, 1080, 1920, _active);
        go.AddComponent<BNonDrawingGraphic>();
        go.AddComponent<Button>().onClick.AddPersistentListener(_target, _method);
        return go;
    }
}

/// <summary>
/// Stands in for the CN intro video: it plays for length seconds, then sends its end event once,
/// as the video player's end event wired in the scene would. Stop (the Skip button) ends it
/// without the event.
/// </summary>
public class CnVideo : MonoBehaviour
{
    /// <summary>
    /// The default length is in seconds of game time.
    /// </summary>
    public float length = 2f;
    public UnityEvent ended = new UnityEvent();

    private float played;

    private void Update()
    {
        // The play time builds up from each frame's delta. For example, at 0.5 s per frame it
        // reaches 2.0 on the fourth frame and the video ends.
        played += Time.deltaTime;
        if (played >= length)
        {
            // Stop runs before the event. Once the object is inactive, Update no longer runs, so
            // ended fires only once.
            Stop();
            ended.Invoke();
        }
    }

    public void Stop()
    {
        // Turning the object off hides the video and stops Update. The end event is left uncalled.
        gameObject.SetActive(false);
    }
}
