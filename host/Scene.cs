// The scene and prefabs that the Unity editor held, built in code with the game's own classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public partial class GameHost
{
    /// <summary>
    /// In world units; used for the card prefab and every holder collider, so clicks hit a
    /// card-sized area.
    /// </summary>
    static readonly Vector2 CardSize = new Vector2(0.59f, 0.81f);
    // Suits in card sheet row order (0..3): colours alternate by index, as the rules' parity test needs.
    public static readonly string Suits = "SHCD";
    // Holder mark types are 0 spade, 1 heart, 2 diamond, 3 club; goal holder i takes suit i.
    static readonly int[] GoalMark = { 0, 1, 3, 2 };

    public GameMasterController Master { get; private set; }
    public GameScoreManager Score { get; private set; }
    public CardSetManager CardSet { get; private set; }
    public ConsoleManager Console { get; private set; }
    public GameObject Backdrop, Guard, Bye, DropGuard, CardTrackerObject;
    public BannerAction Banner;
    public ResultAction Result;
    public NumberInputManager NumberInput;
    public InputField NumberField;
    public GameMapManager Map;
    public PrefsManager Prefs;
    public RuleHelpManager Rules;
    public HelpManager Help;
    public ConsoleHelpAction ConsoleHelp;
    /// <summary>
    /// Indexed by game type; slots without a built rule stay null.
    /// </summary>
    public GameObject[] RulePrefabs = new GameObject[8];
    /// <summary>
    /// In ConsoleButtonNames order, filled by BuildConsole.
    /// </summary>
    public readonly List<Button> ConsoleButtons = new List<Button>();
    /// <summary>
    /// Many objects share a name (CloseButton, Text, Label), so each name maps to every object made
    /// with it, in creation order; Find and FindUi pick the active one.
    /// </summary>
    public readonly Dictionary<string, List<GameObject>> Named = new Dictionary<string, List<GameObject>>(StringComparer.OrdinalIgnoreCase);
    Transform canvas;
    bool prefab;                                              // building a prefab: not a scene object
    Text prefsHelpText, volumeText;

    /// <summary>
    /// Index i pairs with commands[i] in BuildConsole.
    /// </summary>
    public static readonly string[] ConsoleButtonNames = {
        "RandomButton", "NextButton", "NumberButton", "MapButton", "PrefsButton", "RuleButton",
        "FirstButton", "BackButton", "ForwardButton", "LastButton", "HelpButton", "QuitButton" };

    // ---- small builders ----
    GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, bool active = true)
    {
        // worldPositionStays false, so the position is local to the parent. An object made
        // inactive does not wake the components added to it until it is activated.
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        if (!active) go.SetActive(false);
        // Prefab parts are not registered, so Find and FindUi cannot return the templates.
        if (prefab) return go;
        if (!Named.TryGetValue(name, out var list)) Named[name] = list = new List<GameObject>();
        list.Add(go);
        return go;
    }

    /// <summary>
    /// DeclaredOnly means each lookup sees one class only; Field walks the base types itself so
    /// private fields of base classes are reached.
    /// </summary>
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    // Serialized fields (private ones too) by name, as the editor's inspector sets them.
    static FieldInfo Field(object target, string name)
    {
        // An absent field throws MissingFieldException naming the type and field, so a misspelt
        // field stops the build.
        for (var t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(name, All) is FieldInfo f) return f;
        throw new MissingFieldException(target.GetType().Name, name);
    }

    static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);
    /// <summary>
    /// The cast must match the field's type, e.g. Get&lt;int&gt; on an int field.
    /// </summary>
    public static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);

    static Texture2D Tex(string name, int w, int h) => new Texture2D(w, h) { name = name };
    /// <summary>
    /// Mono at 44100 Hz, e.g. 0.1 seconds gives 4410 samples.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    Image Img(string name, Transform parent, float x = 0, float y = 0, bool active = true)
        => Obj(name, parent, x, y, 0, active).AddComponent<Image>();

    Text Txt(string name, Transform parent, float x = 0, float y = 0) => Obj(name, parent, x, y).AddComponent<Text>();

    /// <summary>
    /// Buttons start disabled unless asked otherwise; click may be null when the caller adds its
    /// own listener.
    /// </summary>
    Button Btn(string name, Transform parent, float x, float y, Action click, bool interactable = false)
    {
        var go = Obj(name, parent, x, y);
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        b.interactable = interactable;
        go.AddComponent<UiButtonSwitcher>();
        if (click != null) b.onClick.AddListener(() => click());
        return b;
    }

    /// <summary>
    /// Builds the child tree a Dropdown needs: an inactive Template holding Viewport, Content and
    /// Item, with the Item's checkmark and label. The Template's guard trigger reads DropGuard, so
    /// DropGuard must exist before the first Drop.
    /// </summary>
    Dropdown Drop(string name, Transform parent, float x, float y, string[] options, Action<int> change)
    {
        var go = Obj(name, parent, x, y);
        go.AddComponent<Image>();
        var dd = go.AddComponent<Dropdown>();
        Img("Arrow", go.transform, 60, 0);
        dd.captionText = Txt("Label", go.transform);
        var template = Obj("Template", go.transform, 0, -30, 0, false);
        template.AddComponent<Image>();
        template.AddComponent<DropdownGuardTrigger>().itsHost = DropGuard.GetComponent<DropdownGuardAction>();
        var item = Obj("Item", Obj("Content", Obj("Viewport", template.transform).transform).transform);
        Img("Item Checkmark", item.transform);
        Txt("Item Label", item.transform);
        dd.template = template.transform;
        if (options != null) dd.AddOptions(new List<string>(options));
        go.AddComponent<DropdownArrowSetup>();
        if (change != null) dd.onValueChanged.AddListener(v => change(v));
        return dd;
    }

    /// <summary>
    /// Whole numbers from 0 to max.
    /// </summary>
    Slider Sld(string name, Transform parent, float x, float y, float max, Action<float> change)
    {
        var go = Obj(name, parent, x, y);
        var s = go.AddComponent<Slider>();
        s.minValue = 0; s.maxValue = max; s.wholeNumbers = true;
        if (change != null) s.onValueChanged.AddListener(v => change(v));
        return s;
    }

    static TextAsset LoadText(string name)
    {
        // The text is read from a Texts folder beside the program; a missing file gives a
        // placeholder text instead of an exception.
        string path = Path.Combine(AppContext.BaseDirectory, "Texts", name + ".txt");
        var asset = new TextAsset(File.Exists(path) ? File.ReadAllText(path) : "(" + name + ".txt missing)");
        asset.name = name;
        return asset;
    }

    // ---- the scene ----
    void BuildScene()
    {
        Screen.width = 1280; Screen.height = 800;

        var cam = Obj("Main Camera", null, 0, 0.6f, -10);
        cam.tag = "MainCamera";
        var camera = cam.AddComponent<Camera>();
        // The view's half height is 3.4 around y 0.6, which gives -2.8..4.0; the half width is 3.4
        // * 1280 / 800 = 5.44.
        camera.orthographicSize = 3.4f;               // view y -2.8 .. 4.0 (cards wait above it), x -5.44 .. 5.44

        // Sprite providers first: other objects read their static arrays in Awake.
        var providers = Obj("SpriteProviders");
        Set(providers.AddComponent<ConsoleSpriteProvider>(), "itsBaseTexture", Tex("ConsoleSheet", 512, 512));
        Set(providers.AddComponent<DialogSpriteProvider>(), "itsBaseTexture", Tex("DialogSheet", 256, 256));
        Set(providers.AddComponent<MsgSpriteProvider>(), "itsAlphaTexture", Tex("MessageSheet", 512, 256));
        Set(providers.AddComponent<PlaneSpriteProvider>(), "itsBaseTexture", Tex("PlaneSheet", 64, 64));

        // At z 20 and scaled 60, it lies behind everything and fills the view.
        Backdrop = Obj("BackdropPlane", null, 0, 0.6f, 20);
        Backdrop.transform.localScale = new Vector3(60, 60, 1);
        Backdrop.AddComponent<SpriteRenderer>().color = Color.black;
        var backColor = Backdrop.AddComponent<BackColorManager>();

        // Game master.
        var gm = Obj("GameMaster");
        gm.tag = "GameController";
        Master = gm.AddComponent<GameMasterController>();
        Score = gm.AddComponent<GameScoreManager>();
        gm.AddComponent<MouseClickDispatcher>();
        // Cursor images by type (MouseCursorManager): 0 arrow, 1 over a target, 2 busy, 4 hourglass.
        Set(gm.AddComponent<MouseCursorManager>(), "itsCursorTextures", new[] { Tex("Arrow", 32, 32), Tex("Hand", 32, 32), Tex("Busy", 32, 32), null, Tex("Hourglass", 32, 32) });
        CardSet = gm.AddComponent<CardSetManager>();
        var audio = gm.AddComponent<AudioClipPlayer>();
        gm.AddComponent<AudioSource>();
        var cardSprites = gm.AddComponent<CardSpriteProvider>();
        Set(cardSprites, "itsCardTextures", new[] { Tex("CardSheet0", 2048, 1024), Tex("CardSheet1", 2048, 1024), Tex("CardSheet2", 2048, 1024) });
        Set(backColor, "itsMasterObject", gm);
        // Each sound sets a pair of fields by name, e.g. itsCardOnClip and itsCardOnVolume.
        foreach (var (sound, length, volume) in new[] { ("Clear", 1.0f, 1f), ("CardOn", 0.1f, 0.8f), ("CardOff", 0.1f, 0.8f),
            ("CardStep", 0.1f, 0.6f), ("CardMove", 0.2f, 0.8f), ("Boo", 0.3f, 0.8f), ("NavUndo", 0.2f, 0.8f), ("NavRedo", 0.2f, 0.8f), ("NavStop", 0.2f, 0.8f) })
        {
            Set(audio, "its" + sound + "Clip", Clip(sound, length));
            Set(audio, "its" + sound + "Volume", volume);
        }

        var floatObj = Obj("CardFloat", gm.transform);
        var cardFloat = floatObj.AddComponent<CardFloatController>();
        Obj("FloatShadow", floatObj.transform, 0, 0, 0.005f).AddComponent<SpriteRenderer>().enabled = false;
        var turnerObj = Obj("CardTurner", gm.transform);
        turnerObj.AddComponent<CardTurnerController>().itsCardFloat = cardFloat;
        turnerObj.AddComponent<SpriteRenderer>().enabled = false;

        // At z 5, behind the cards and holders at z 0.
        CardTrackerObject = Obj("CardTracker", null, -4.6f, -2.0f, 5);
        CardTrackerObject.AddComponent<SpriteRenderer>().enabled = false;
        CardTrackerObject.AddComponent<CardTracker>().itsSpriteProvider = cardSprites;

        // The card prefab and the rule prefabs.
        prefab = true;
        var card = Obj("GameCard");
        card.AddComponent<SpriteRenderer>();
        card.AddComponent<BoxCollider2D>().size = CardSize;
        card.AddComponent<GameCardController>();
        card.AddComponent<CardTrackerProbe>();
        EngineHost.MakePrefab(card);
        CardSet.itsCardPrefab = card;

        BuildRules();
        prefab = false;
        // The same array is shared, so both the master and Choose see the same slots.
        Master.itsGamePrefabs = RulePrefabs;

        // ---- the canvas: 1088 x 680 canvas pixels, in front of the field ----
        canvas = Obj("Canvas", null, 0, 0.6f, -5).transform;
        // At 0.01, 1088 x 680 canvas pixels make 10.88 x 6.8 world units, the same as the camera's
        // view.
        canvas.localScale = new Vector3(0.01f, 0.01f, 0.01f);    // canvas pixels to world units

        Obj("GlobalFader", canvas, 0, 0, -300).AddComponent<Image>().gameObject.AddComponent<GlobalFader>();

        // The guard covers the whole canvas at world z -5, nearer than the cards, so while it is
        // active TopAt finds it before any card.
        Guard = Obj("FieldGuard", canvas, 0, 0, 0);
        Guard.AddComponent<BoxCollider2D>().size = new Vector2(1088, 680);

        // Created before BuildConsole because every Drop reads it.
        DropGuard = Obj("DropdownGuard", canvas, 0, 0, -1, false);
        DropGuard.AddComponent<DropdownGuardAction>();

        // Master exists already, so BuildConsole can bind its commands. ConsoleHelp is made in
        // BuildConsole before BuildDialogs hands it to the preferences.
        BuildConsole(gm);
        BuildNumberInput();
        BuildResult();
        BuildDialogs(cardSprites, cardFloat, backColor);

        // Banner and bye plate.
        Bye = Obj("ByePanel", canvas, 0, 0, -200, false);
        Bye.AddComponent<Image>();
        Img("ByeImage", Bye.transform);
        var banner = Obj("Banner", canvas, 0, 0, -150);
        Banner = banner.AddComponent<BannerAction>();
        banner.AddComponent<AudioSource>().clip = Clip("Jingle", 1.0f);
        Set(Banner, "itsBaseTexture", Tex("BannerSheet", 256, 128));
        Set(Banner, "itsByePanel", Bye.transform);
        var bannerPanel = Img("BannerPanel", banner.transform).transform;
        Img("TitleHeadImage", bannerPanel, -120, 20);
        Img("TitleBodyImage", bannerPanel, 40, 20);
        Img("BannerPlusImage", bannerPanel, 160, 20, false);
        Img("BannerAutherImage", bannerPanel, 0, -20);
        Img("BannerIconImage", bannerPanel, -180, 0);
        Txt("VersionText", bannerPanel, 150, -40);
        Img("WelcomeImage", Img("WelcomePanel", banner.transform, 0, -120).transform);

        // The master and score manager are wired only after every part they point to exists.
        Master.itsFieldGuard = Guard;
        Master.itsBye = Bye;
        Master.itsBanner = Banner;
        Master.itsConsole = Console;
        Master.itsNumberInput = NumberInput;
        Master.itsResult = Result;
        Master.itsBackColor = backColor;
        Score.itsConsole = Console;
    }

    // One holder: renderer, card-sized collider, mark and blinking selection overlay.
    T Holder<T>(Transform parent, string name, float x, float y, int mark = -1, bool opaque = true) where T : CardHolderController
    {
        var go = Obj(name, parent, x, y, 0);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<BoxCollider2D>().size = CardSize;
        var h = go.AddComponent<T>();
        h.itsMarkType = mark;
        h.isOpaque = opaque;
        Obj("HolderMark", go.transform, 0, 0, -0.001f).AddComponent<SpriteRenderer>();
        var overlay = Obj("SelectionOverlay", go.transform, 0, 0, -0.6f);
        overlay.AddComponent<SpriteRenderer>();
        overlay.AddComponent<SelectionBlinker>();
        return h;
    }

    void Goals(Transform root, CardStackController[] goals, float x0, float y, float dx)
    {
        // Four goals at x0, x0 + dx, x0 + 2dx and x0 + 3dx, each with its GoalMark.
        for (int i = 0; i < 4; i++) goals[i] = Holder<CardStackController>(root, "Goal" + i, x0 + dx * i, y, GoalMark[i]);
    }

    void Fields(Transform root, CardSpreadController[] fields, float x0, float y, float dx)
    {
        // The count comes from the rule's own array length.
        for (int i = 0; i < fields.Length; i++) fields[i] = Holder<CardSpreadController>(root, "Field" + i, x0 + dx * i, y);
    }

    T RuleRoot<T>(int type, string name, out Transform root) where T : GameRule
    {
        var go = Obj(name);
        root = go.transform;
        // The slot index is the game type, which Choose tests before loading.
        RulePrefabs[type] = go;
        return go.AddComponent<T>();
    }

    // Top row at y 2.5, columns from y 1.3 (their cards run down to y -2.27, CardSpreadController).
    void BuildRules()
    {
        Transform r;
        var fc = RuleRoot<GameRuleFC>(0, "GameRuleFC", out r);
        // The four free cells run from x -2.625 to -0.375 and the goals from 0.375 to 2.625, so
        // the top row of eight is centred on x 0.
        for (int i = 0; i < 4; i++) fc.itsFreeCell[i] = Holder<CardSingleController>(r, "Free" + i, -2.625f + 0.75f * i, 2.5f);
        Goals(r, fc.itsGoalCell, 0.375f, 2.5f, 0.75f);
        Fields(r, fc.itsFieldCell, -2.625f, 1.3f, 0.75f);

        var eo = RuleRoot<GameRuleEO>(1, "GameRuleEO", out r);
        for (int i = 0; i < 8; i++) eo.itsFreeCell[i] = Holder<CardSingleController>(r, "Free" + i, -3.96f + 0.72f * i, 2.5f);
        Goals(r, eo.itsGoalCell, 1.8f, 2.5f, 0.72f);
        Fields(r, eo.itsFieldCell, -2.625f, 1.3f, 0.75f);

        var kd = RuleRoot<GameRuleKD>(2, "GameRuleKD", out r);
        // Base index 1 is the stock and index 0 is the waste.
        kd.itsBaseCell[1] = Holder<CardStackController>(r, "Stock", -2.25f, 2.5f);
        kd.itsBaseCell[0] = Holder<CardStackController>(r, "Waste", -1.5f, 2.5f);
        Goals(r, kd.itsGoalCell, 0f, 2.5f, 0.75f);
        Fields(r, kd.itsFieldCell, -2.25f, 1.3f, 0.75f);

        var yk = RuleRoot<GameRuleYK>(3, "GameRuleYK", out r);
        Goals(r, yk.itsGoalCell, 0f, 2.5f, 0.75f);
        Fields(r, yk.itsFieldCell, -2.25f, 1.3f, 0.75f);

        // Pyramid: rows 0.83 apart, cards 0.64 apart, so no two touch; the stock pairs on the right.
        var py = RuleRoot<GameRulePY>(4, "GameRulePY", out r);
        py.itsGoalCell = Holder<CardStackController>(r, "Goal", -4.2f, 2.5f, 8);
        // Row r holds r + 1 cards centred on x 0, and k runs 0..27, giving names
        // Pyramid1..Pyramid28. For example, row 2 has x -0.64, 0 and 0.64 at y 1.04; row 6 is at y
        // -2.28.
        for (int row = 0, k = 0; row < 7; row++)
            for (int c = 0; c <= row; c++, k++)
                py.itsFieldCell[k] = Holder<CardStackController>(r, "Pyramid" + (k + 1), (c - row / 2f) * 0.64f, 2.7f - 0.83f * row, -1, false);
        // Even bases sit at x 4.2 and odd ones at 3.4, in pairs at y 0.7, 1.6 and 2.5; for
        // example, Base3 is at (3.4, 1.6).
        for (int i = 0; i < 6; i++)
            py.itsBaseCell[i] = Holder<CardStackController>(r, "Base" + i, (i % 2 == 0) ? 4.2f : 3.4f, 0.7f + 0.9f * (i / 2));

        var gf = RuleRoot<GameRuleGF>(6, "GameRuleGF", out r);
        Fields(r, gf.itsFieldCell, -2.25f, 2.5f, 0.75f);
        gf.itsGoalCell = Holder<CardRowController>(r, "Goal", -3.0f, -0.4f, 8);
        gf.itsBaseCell = Holder<CardStackController>(r, "Stock", -3.0f, -1.8f);

        // Only the built slots are turned into prefabs.
        foreach (var p in RulePrefabs) if (p != null) EngineHost.MakePrefab(p);
    }

    void BuildConsole(GameObject gm)
    {
        var con = Obj("Console", canvas, 0, 305, 0);
        Console = con.AddComponent<ConsoleManager>();
        var t = con.transform;
        Img("ConsolePanelL", t, -400, 0);
        Img("ConsolePanelR", t, 400, 0);
        Img("ConsolePanelC", t, 0, 0);
        Action[] commands = {
            Master.CommandStartRnd, Master.CommandStartNxt, Master.CommandStartNum, Master.CommandMap,
            Master.CommandPrefs, Master.CommandRule, Master.CommandTop, Master.CommandPrev,
            Master.CommandNext, Master.CommandLast, Master.CommandHelp, Master.CommandQuit };
        var switchers = new UiButtonSwitcher[12];
        for (int i = 0; i < 12; i++)
        {
            // The first six buttons sit from x -520 to -270 and the last six from 240 to 490, 50
            // apart.
            float x = i < 6 ? -520 + 50 * i : 240 + 50 * (i - 6);
            var b = Btn(ConsoleButtonNames[i], t, x, 0, commands[i]);
            ConsoleButtons.Add(b);
            switchers[i] = b.GetComponent<UiButtonSwitcher>();
        }
        // A change of game type calls Master.CommandLoad with the new index.
        var typeDrop = Drop("GameTypeDropdown", t, -160, 0, null, Master.CommandLoad);
        var history = Drop("HistoryDropdown", t, 160, 0, null, null);
        var historyManager = history.gameObject.AddComponent<GameHistoryManager>();
        Set(historyManager, "itsGameController", Master);
        history.onValueChanged.AddListener(historyManager.ChangeDropdown);
        // The history dropdown starts disabled; View lists its options only while it is enabled.
        history.interactable = false;

        var number = Obj("GameNumber", t, -20, 0);
        Img("NumberMark", number.transform, -60, 0);
        var record = Obj("GameRecord", t, 60, 0);
        var recordTitle = Img("RecordTitle", record.transform, -60, 0);
        var goalTitle = Img("GoalTitle", record.transform, -60, 0);
        var move = Obj("MoveCount", t, 120, 0);
        var moveTitle = Img("MoveTitle", move.transform, -50, 0);
        Set(Console, "itsGameTypeDropdown", typeDrop);
        Set(Console, "itsGameNumberDisplay", Digits(number, 5));
        Set(Console, "itsGameRecordDisplay", Digits(record, 4));
        Set(Console, "itsCardMoveDisplay", Digits(move, 4));
        Set(Console, "itsGameHistory", historyManager);
        Set(Console, "itsGameNumberObject", number);
        Set(Console, "itsGameRecordObject", record);
        Set(Console, "itsGameRecordTitle", recordTitle);
        Set(Console, "itsGoalCountTitle", goalTitle);
        Set(Console, "itsMoveTitle", moveTitle);
        Set(Console, "itsButtonSwitcher", switchers);

        // The help image starts disabled; View reports it once it is enabled and visible.
        var help = Obj("ConsoleHelp", canvas, 0, 200, -20);
        var helpImage = help.AddComponent<Image>();
        helpImage.enabled = false;
        ConsoleHelp = help.AddComponent<ConsoleHelpAction>();
        var probe = Obj("ConsoleHelpProbe", t, 0, 0, -2);
        // The probe's collider spans the full console strip, 1088 x 70 canvas pixels.
        probe.AddComponent<BoxCollider2D>().size = new Vector2(1088, 70);
        Set(ConsoleHelp, "itsBaseTexture", Tex("ConsoleHelpSheet", 800, 170));
        Set(ConsoleHelp, "itsProbe", probe.AddComponent<ConsoleHelpProbe>());
        Set(ConsoleHelp, "itsDropdownGuard", DropGuard);
        Set(Console, "itsConsoleHelp", ConsoleHelp);
    }

    NumberDisplay Digits(GameObject parent, int count)
    {
        var d = parent.AddComponent<NumberDisplay>();
        var images = new Image[count];
        // Digit0 sits rightmost at x 40 and each later digit 20 to the left, so index 0 is the
        // lowest digit, as Shown expects.
        for (int i = 0; i < count; i++) images[i] = Img("Digit" + i, parent.transform, 40 - 20 * i, 0);
        Set(d, "itsDigit", images);
        Set(d, "itsSuppressZeroFlag", true);
        return d;
    }

    void BuildNumberInput()
    {
        var go = Obj("NumberInput", canvas, 0, 0, -30, false);
        NumberInput = go.AddComponent<NumberInputManager>();
        Img("NumberInputPanel", go.transform);
        NumberField = Obj("NumberField", go.transform, 0, 20).AddComponent<InputField>();
        // Every change of the field's text, including the "type" command, reaches ValueChange.
        NumberField.onValueChanged.AddListener(NumberInput.ValueChange);
        var accept = Btn("AcceptButton", go.transform, -40, -30, NumberInput.CloseDialog);
        // Accept starts disabled and Cancel enabled.
        var cancel = Btn("CancelButton", go.transform, 40, -30, NumberInput.CancelDialog, true);
        Set(NumberInput, "itsInputField", NumberField);
        Set(NumberInput, "itsAcceptButton", accept.GetComponent<UiButtonSwitcher>());
        Set(NumberInput, "itsCancelButton", cancel.GetComponent<UiButtonSwitcher>());
    }

    void BuildResult()
    {
        var go = Obj("Result", canvas, 0, 0, -40);
        Result = go.AddComponent<ResultAction>();
        go.AddComponent<AudioSource>().clip = Clip("Fanfare", 2.5f);
        Set(Result, "itsBaseTexture", Tex("ResultSheet", 512, 256));
        // Starts hidden; Settle and View watch it to report the splash.
        Img("ResultPanel", go.transform, 0, 0, false);
    }

    GameObject Dialog(string name, out Transform t)
    {
        // Dialogs are made inactive, 600 canvas pixels above the centre.
        var go = Obj(name, canvas, 0, 600, -50, false);
        go.AddComponent<Image>();
        go.AddComponent<PlaneSpriteSetup>();
        t = go.transform;
        return go;
    }

    void BuildDialogs(CardSpriteProvider cardSprites, CardFloatController cardFloat, BackColorManager backColor)
    {
        Transform t;
        // Map: the detail map's local coordinates run x -200..200, y 0..-1280 (MapPointerTracker);
        // scaled to 0.4 it is 160 x 512 canvas pixels, all on screen.
        var mapGo = Dialog("MapDialog", out t);
        Map = mapGo.AddComponent<GameMapManager>();
        mapGo.AddComponent<MapPanelSetup>();
        Btn("CloseButton", t, 480, 280, Map.CloseDialog);
        Map.itsScoreManager = Score;
        Map.itsGameMapImage = Obj("GameMap", t, -300, 0).AddComponent<RawImage>();
        var scroll = Obj("DetailScroll", t, 300, 0);
        Map.itsDetailScroll = scroll.AddComponent<ScrollRect>();
        // At 0.4 the detail's local y 0..-1280 spans 512 canvas pixels; placed at y 256, it runs
        // from 256 to -256.
        var detail = Obj("MapDetail", scroll.transform, 0, 256, -50);
        detail.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        Map.itsDetailScroll.content = detail.transform;
        Map.itsDetailMapImage = detail.AddComponent<RawImage>();
        var box = detail.AddComponent<BoxCollider2D>();
        // The offset and size cover local x -200..200 and y 0..-1280, the same grid PointAt uses
        // for cells.
        box.offset = new Vector2(0, -640);
        box.size = new Vector2(400, 1280);
        var tracker = detail.AddComponent<MapPointerTracker>();
        Map.itsMapPointerTracker = tracker;
        tracker.itsScoreManager = Score;
        tracker.itsDetailTransform = detail.transform;
        tracker.itsInfoText = Txt("CellInfoText", t, 0, -250);
        tracker.itsMoveNumberObject = Obj("MoveNumber", t, 0, -200, 0, false);
        tracker.itsMoveNumberText = Txt("MoveNumberText", tracker.itsMoveNumberObject.transform);
        Btn("MoveCancelButton", tracker.itsMoveNumberObject.transform, 80, 0, tracker.MoveCancel, true);
        tracker.itsMoveNumberHelp = Obj("MoveNumberHelp", t, 0, -225, 0, false);
        tracker.itsMoveNumberHelp.AddComponent<Text>().text = "右クリックでこの番号へ";
        Map.itsGameTypeText = Txt("GameTypeText", t, 0, 250);
        string[] stats = { "NumberTotal", "NumberClear", "NumberRate", "NumberCover", "GameTotal", "GameClear", "GameRate" };
        // Each stat sets the field its<stat>Text, placed 30 pixels lower than the one before,
        // starting at y 180.
        for (int i = 0; i < stats.Length; i++) Set(Map, "its" + stats[i] + "Text", Txt(stats[i] + "Text", t, 0, 180 - 30 * i));
        foreach (var (name, field, act) in new (string, string, Action)[] { ("ForgetButton", "itsForgetButton", Map.ForgetScore), ("RestoreButton", "itsRestoreButton", Map.RestoreScore) })
        {
            // The x side is chosen by the name's first letter: Forget on the left, Restore on the
            // right.
            var b = Btn(name, t, name[0] == 'F' ? -60 : 60, -150, act);
            Txt("Text", b.transform).color = new Color(0, 0, 0, 0.4f);
            Set(Map, field, b.GetComponent<UiButtonSwitcher>());
        }

        // Preferences.
        var prefsGo = Dialog("PrefsDialog", out t);
        Prefs = prefsGo.AddComponent<PrefsManager>();
        prefsGo.AddComponent<PrefsPanelSetup>();
        Set(prefsGo.AddComponent<MenuIconSetup>(), "itsBaseTexture", Tex("MenuIconSheet", 128, 128));
        Btn("CloseButton", t, 480, 280, Prefs.CloseDialog);
        prefsHelpText = Txt("PrefsHelpText", t, 0, -250);
        // Each row names its dropdown key + "Dropdown", e.g. CardTextureDropdown, which FindUi
        // reaches with "choose CardTexture ...". Info reads prefsHelpText, so that text is made
        // before the first row.
        Dropdown Row(string key, float y, string[] options, Action<int> change, string help)
        {
            var panel = Obj(key + "Panel", t, -200, y);
            Info(key + "Info", panel.transform, help);
            return Drop(key + "Dropdown", panel.transform, 100, 0, options, change);
        }
        string[] onOff = { "オン", "オフ" };
        Prefs.itsCardTextureDropdown = Row("CardTexture", 240, new[] { "標準", "大きな文字", "クラシック" }, Prefs.ChangeTexture, "PrefsCardTexture");
        Prefs.itsAnimationDropdown = Row("Animation", 200, new[] { "なし", "速い", "普通", "遅い", "とても遅い" }, Prefs.ChangeAnimation, "PrefsAnimation");
        Prefs.itsColorSelectDropdown = Row("ColorSelect", 160, new[] { "深緑", "緑", "紺", "茶", "えんじ", "若草", "砂", "カスタム" }, Prefs.ChangeColor, "PrefsBackColor");
        Slider Channel(string name, float x, Action<float> change)
        {
            // Each colour channel runs 0..15, so Drag moves it 1 per frame.
            var s = Sld(name, t, x, 120, 15, change);
            s.gameObject.AddComponent<UiSliderSwitcher>();
            return s;
        }
        Prefs.itsColorSelectSliderR = Channel("RedSlider", -150, Prefs.ChangeValueR);
        Prefs.itsColorSelectSliderG = Channel("GreenSlider", 0, Prefs.ChangeValueG);
        Prefs.itsColorSelectSliderB = Channel("BlueSlider", 150, Prefs.ChangeValueB);
        Prefs.itsColorSelectSample = Img("ColorSample", t, 250, 120);
        Prefs.itsChallengeModeDropdown = Row("ChallengeMode", 80, onOff, Prefs.ChangeChallengeMode, "PrefsChallengeMode");
        Prefs.itsAutoModeDropdown = Row("AutoMode", 40, onOff, Prefs.ChangeAutoMode, "PrefsAutoMode");
        Prefs.itsConsoleHelpDropdown = Row("ConsoleHelp", 0, onOff, Prefs.ChangeConsoleHelp, "PrefsConsoleHelp");
        Prefs.itsCardSpriteProvider = cardSprites;
        Prefs.itsCardFloatController = cardFloat;
        Prefs.itsBackColorManager = backColor;
        Prefs.itsConsoleHelpAction = ConsoleHelp;
        var volumePanel = Obj("VolumePanel", t, -200, -40);
        Info("VolumeInfo", volumePanel.transform, "PrefsVolume");
        volumeText = Txt("VolumeValue", volumePanel.transform, 250, 0);
        // The slider gets no listener here; it is wired to the volume setting further down.
        var volumeSlider = Sld("VolumeSlider", volumePanel.transform, 100, 0, 1000, null);

        // Volume components live outside the dialog, active from the start, so the saved volume applies at once.
        var vol = Obj("AudioVolume", canvas, 0, 0, 0);
        var volManager = vol.AddComponent<AudioVolumeManager>();
        Set(volManager, "itsPrefsKey", "UserPrefs_AudioVolume");
        // The saved volume is stored under this key; 800 is the default position on the 0..1000
        // slider.
        Set(volManager, "itsDefaultPosition", 800);
        var volSetting = vol.AddComponent<AudioVolumeSettingSd>();
        vol.AddComponent<AudioSource>().clip = Clip("VolumeTest", 1.0f);
        vol.AddComponent<LoopAudio>();
        Set(volSetting, "itsAudioVolumeSlider", volumeSlider);
        Set(volSetting, "isSelfAvail", true);
        Set(volSetting, "itsAudioVolumeDisplay", volumeText);
        volumeSlider.onValueChanged.AddListener(volSetting.ChangeAudioVolume);

        // Rules.
        var ruleGo = Dialog("RuleDialog", out t);
        Rules = ruleGo.AddComponent<RuleHelpManager>();
        ruleGo.AddComponent<RulePanelSetup>();
        Btn("CloseButton", t, 480, 280, Rules.CloseDialog);
        Img("LineImage", t, 0, 240);
        Rules.itsRuleScroll = Obj("RuleScroll", t).AddComponent<ScrollRect>();
        Rules.itsRuleField = Txt("RuleText", Rules.itsRuleScroll.transform);
        Rules.itsRuleScroll.content = Rules.itsRuleField.transform;
        // Eight slots by game type, filled only for the built types.
        Rules.itsRuleText = new TextAsset[8];
        foreach (int i in new[] { 0, 1, 2, 3, 4, 6 }) Rules.itsRuleText[i] = LoadText("Rule" + i);

        // Help.
        var helpGo = Dialog("HelpDialog", out t);
        Help = helpGo.AddComponent<HelpManager>();
        helpGo.AddComponent<HelpPanelSetup>();
        Btn("CloseButton", t, 480, 280, Help.CloseDialog);
        Help.itsPageButton = new UiButtonSwitcher[4];
        for (int i = 0; i < 4; i++)
        {
            // A copy per pass, so each button's lambda moves to its own page rather than sharing
            // the loop variable.
            int page = i;
            Help.itsPageButton[i] = Btn("Page" + (i + 1) + "Button", t, -300 + 120 * i, 260, () => Help.MovePage(page), true).GetComponent<UiButtonSwitcher>();
        }
        Img("LineImageL", t, -300, 240);
        Img("LineImageR", t, 300, 240);
        Help.itsHelpScroll = Obj("HelpScroll", t).AddComponent<ScrollRect>();
        Help.itsHelpField = Txt("HelpText", Help.itsHelpScroll.transform);
        Help.itsHelpScroll.content = Help.itsHelpField.transform;
        Help.itsHelpText = new TextAsset[4];
        for (int i = 0; i < 4; i++) Help.itsHelpText[i] = LoadText("Help" + (i + 1));

        // Busy reads these four to decide whether a dialog is open.
        Master.itsMapDialog = mapGo;
        Master.itsPrefsDialog = prefsGo;
        Master.itsRuleDialog = ruleGo;
        Master.itsHelpDialog = helpGo;
    }

    // A preferences info button: shows its setting's help text in the dialog.
    void Info(string name, Transform parent, string text)
    {
        // Made enabled with no click action; its help action is added as a listener directly.
        var b = Btn(name, parent, -40, 0, null, true);
        b.gameObject.AddComponent<InfoButtonSetup>();
        var action = b.gameObject.AddComponent<PrefsHelpAction>();
        action.itsText = prefsHelpText;
        action.itsHelpText = LoadText(text);
        b.onClick.AddListener(action.ButtonAction);
    }

}
