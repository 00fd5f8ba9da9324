// The start: builds the scene, runs the player loop on a virtual clock and turns typed commands
// into pointer, key and UI input, then prints what a player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public partial class GameHost
{
    /// <summary>
    /// The command summary that "commands" returns. Do hands it back as a message, so Execute
    /// prints it with a newline and runs no frames.
    /// </summary>
    public const string CommandList =
@"click <target> [dx dy] [right] | rclick <target> | dclick <target>   mouse press on a target
hover <target> [dx dy]          pointer onto a target (offset in its local units)
wheel up|down | key enter|escape|<key> | hold <key>... <seconds>   (map: hold m s 5.5)
press <button> | open <dropdown> | choose <dropdown> <option> | type <text> | drag <slider> <value>
wait <seconds> | show | commands | quit
targets: cards AS 10H QC (suits S H C D) or GameCard_S_NN; holders Goal0..3 Free0.. Field0.. Stock
  Waste Goal Pyramid1..28 Base0..5 (a covered holder means its top card); cell N (map);
  here (the pointer); nothing (empty field); ConsoleHelpProbe, MapDetail...
buttons: Random Next Number Map Prefs Rule First Back Forward Last Help Quit (+Button) AcceptButton
  CancelButton CloseButton Page1Button..Page4Button ForgetButton RestoreButton MoveCancelButton *Info
dropdowns: type history CardTexture Animation ColorSelect ChallengeMode AutoMode ConsoleHelp
sliders: RedSlider GreenSlider BlueSlider VolumeSlider.   board: (XX) face down, XX* selected";

    /// <summary>The game type names, as the map dialog shows them.</summary>
    string[] GameNames => Get<string[]>(Map, "itsGameTypeString");
    /// <summary>
    /// Index is the rank 0..12. Ranks are strings, not characters, because "10" takes two places;
    /// ParseCard therefore reads everything but the last character as the rank.
    /// </summary>
    static readonly string[] Ranks = { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };

    /// <summary>
    /// Kept between commands so that "here" and a later hover or click start from where the pointer
    /// was left; z is always 0.
    /// </summary>
    Vector3 pointer;          // screen pixels
    /// <summary>
    /// How many entries of EngineHost.Errors have already been printed; Settle prints only those
    /// after this count.
    /// </summary>
    int errorsShown;
    /// <summary>
    /// Set by Choose when it is given no option and read by CloseList.
    /// </summary>
    Dropdown openList;        // the dropdown whose list "open" left open

    /// <summary>Builds a fresh scene and runs it until the first deal has settled; returns the first print.</summary>
    public string Start()
    {
        // The engine and the host's own registries are reset before building. Obj appends to Named
        // and BuildConsole appends to ConsoleButtons, so a second Start without these clears would
        // hold every object twice.
        EngineHost.Reset();
        Named.Clear();
        errorsShown = 0;
        ConsoleButtons.Clear();
        EngineHost.BeginLoad();
        BuildScene();
        EngineHost.EndLoad();
        // Four pixels in from the lower left corner of the 1280 x 800 screen.
        pointer = new Vector3(4, 4, 0);           // bottom left corner, over nothing
        Input.SetMousePosition(pointer);
        // The first deal gets a 90 second cap of game time instead of the usual 30.
        return Settle(90f);
    }

    public bool Quitting => EngineHost.Quitting;
    /// <summary>
    /// Null when there is no Master. Phase and GameType have no such check and read the fields
    /// through reflection directly.
    /// </summary>
    public GameRule Rule => Master ? Get<GameRule>(Master, "itsGameRule") : null;
    /// <summary>
    /// The phase is compared by name in Busy, e.g. "BUSY".
    /// </summary>
    public string Phase => Get<object>(Master, "itsMainPhase").ToString();
    public int GameType => Get<int>(Master, "itsCurrentGameType");

    /// <summary>The current rule's holders, in holder order.</summary>
    public List<CardHolderController> Holders
    {
        get
        {
            var rule = Rule;
            var list = rule ? Get<CardHolderController[]>(rule, "itsCardHolder") : null;
            // The implicit bool test drops destroyed holders; with no rule or no array the result
            // is an empty list, never null.
            return list == null ? new List<CardHolderController>() : list.Where(h => h).ToList();
        }
    }

    /// <summary>
    /// Case-insensitive, first match. It searches only the current rule's holders, so a holder name
    /// resolves only while its game type is loaded.
    /// </summary>
    public CardHolderController Holder(string name) => Holders.FirstOrDefault(h => string.Equals(h.name, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>A scene object made by the host, by name: the first one active in the hierarchy.</summary>
    public GameObject Find(string name)
    {
        // Host-made objects are preferred, and among their live copies the first active one; an
        // inactive copy is still returned so callers can report "not shown". If the name is
        // registered but every copy is destroyed, the result is null and GameObject.Find is not
        // tried.
        if (Named.TryGetValue(name, out var list))
        {
            var live = list.Where(g => g).ToList();
            return live.FirstOrDefault(g => g.activeInHierarchy) ?? live.FirstOrDefault();
        }
        return GameObject.Find(name);
    }

    /// <summary>
    /// The card set is laid out suit-major, e.g. QC is suit 2 rank 11, index 2*13+11 = 37.
    /// </summary>
    public GameObject Card(int suit, int rank) => Get<GameObject[]>(CardSet, "itsCardSet")[suit * 13 + rank];

    public static bool ParseCard(string s, out int suit, out int rank)
    {
        // Both outputs start at -1 so a failed parse leaves them invalid.
        suit = rank = -1;
        s = s.ToUpperInvariant();
        // The long form is exactly 13 characters: "GAMECARD_" (9), the suit digit at 9, a
        // separator at 10 and a two-digit rank at 11..12. For example GameCard_1_09 gives suit 1
        // rank 9, that is 10H; the separator character itself is not checked.
        if (s.StartsWith("GAMECARD_") && s.Length == 13)
            return int.TryParse(s.Substring(9, 1), out suit) && int.TryParse(s.Substring(11, 2), out rank) && suit < 4 && rank < 13;
        if (s.Length < 2) return false;
        // The short form takes the suit letter last, looked up in "SHCD", and the rest as the
        // rank. For example "10h" is upper-cased to "10H", giving rank index 9 and suit 1; "TH" is
        // read the same.
        suit = Suits.IndexOf(s[s.Length - 1]);
        string r = s.Substring(0, s.Length - 1);
        rank = Array.IndexOf(Ranks, r == "T" ? "10" : r);
        return suit >= 0 && rank >= 0;
    }

    /// <summary>
    /// The inverse of ParseCard's short form; it always writes "10", never "T".
    /// </summary>
    public static string CardName(int suit, int rank) => Ranks[rank] + Suits[suit];

    // ---- the loop ----

    /// <summary>Runs frames until what would be printed has not changed for a second of game time and
    /// nothing is in progress (capped); returns the print.</summary>
    string Settle(float cap = 30f)
    {
        // Both times are game time on the virtual clock. stable marks when the printed view last
        // changed.
        float start = Time.time, stable = Time.time;
        string last = View();
        // Transient screens are collected in the order first seen, because they may be gone by the
        // time the final View is taken.
        var seen = new List<string>();
        while (!EngineHost.Quitting && Time.time - start < cap)
        {
            // Each step advances the virtual clock by a tenth of a second.
            EngineHost.Run(0.1f);
            // Screens that come and go while the command runs.
            foreach (var (shown, what) in new[] { ((bool)Banner, "banner"), (Result.transform.Find("ResultPanel").gameObject.activeInHierarchy, "result splash"), (Bye.activeInHierarchy, "bye plate") })
                if (shown && !seen.Contains(what)) seen.Add(what);
            string now = View();
            // Any change restarts the one-second wait. For example, if the view last changes at t
            // = 2.3, the loop can stop at the earliest at t = 3.3, and only if Busy is false.
            if (now != last) { last = now; stable = Time.time; }
            else if (Time.time - stable >= 1f && !Busy()) break;
        }
        // Only errors added since the previous print are shown, one line each (the first line of
        // the message).
        string errors = string.Concat(EngineHost.Errors.Skip(errorsShown).Select(e => "error: " + e.Split('\n')[0] + "\n"));
        errorsShown = EngineHost.Errors.Count;
        // The print order is sounds, errors, transient screens, then the view, or "window closed"
        // in place of the view.
        return Sounds() + errors + (seen.Count > 0 ? "seen: " + string.Join(", ", seen) + "\n" : "") + (EngineHost.Quitting ? "window closed\n" : View());
    }

    /// <summary>
    /// True while the game is mid-transition or the result splash is animating. A BUSY phase counts
    /// only while no dialog is open, so Settle can stop while a dialog simply waits for input.
    /// </summary>
    bool Busy()
    {
        string phase = Phase;
        if (phase == "INIT" || phase == "START" || phase == "OPENING" || phase == "ENDING") return true;
        if (Result && Result.RefBusy()) return true;
        bool dialog = NumberInput.gameObject.activeSelf || Master.itsMapDialog.activeSelf || Master.itsPrefsDialog.activeSelf
                      || Master.itsRuleDialog.activeSelf || Master.itsHelpDialog.activeSelf;
        return phase == "BUSY" && !dialog;
    }

    /// <summary>
    /// Stops early once the window is closing, so no frame runs after quit.
    /// </summary>
    void Frames(int n) { for (int i = 0; i < n && !EngineHost.Quitting; i++) EngineHost.Frame(); }

    /// <summary>Runs one command, lets the game settle and returns what the host prints.</summary>
    public string Execute(string command)
    {
        // A null separator splits on any whitespace. An empty line or a line starting with "#"
        // prints nothing and runs no frames.
        var a = command.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0 || a[0].StartsWith("#")) return "";
        if (EngineHost.Quitting) return "window closed\n";
        string err;
        // Only the command word is lower-cased; arguments keep their case for names and typed
        // text.
        try { err = Do(a[0].ToLowerInvariant(), a.Skip(1).ToArray()); }
        catch (FormatException) { err = "bad number in: " + command; }
        catch (Exception e)
        {
            // Any other exception is recorded as an engine error, prefixed with the text of the
            // first stack frame up to "(", and the game is still settled, so Settle prints it as
            // "error: ...".
            string thrower = (e.StackTrace ?? "").Trim().Split('(')[0].Replace("at ", "");   // "Class.Method"
            EngineHost.Errors.Add($"{thrower}: {e}");
            err = null;
        }
        // Per Do's contract, a message is printed without settling the game.
        if (err == "") return "";
        if (err != null) return err + "\n";
        return Settle();
    }

    /// <summary>Closes the window the way the player does: Application.Quit.</summary>
    public void Quit()
    {
        // Guarded so a repeated quit does not call Application.Quit again.
        if (!EngineHost.Quitting) Application.Quit();
    }

    /// <summary>
    /// Invariant culture, so "5.5" parses the same under any locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // null: done, settle and print; "": print nothing; other: a message instead.
    string Do(string cmd, string[] a)
    {
        switch (cmd)
        {
            case "commands": return CommandList;
            case "show": return null;
            case "quit": case "exit": Quit(); return null;
            // The virtual clock runs for the given seconds; Settle then runs further until the
            // view is stable.
            case "wait": if (a.Length < 1) return "wait <seconds>"; EngineHost.Run(F(a[0])); return null;
            case "click": case "rclick": case "dclick": case "hover":
            {
                if (a.Length < 1) return cmd + " <target>";
                // With a dropdown list open, any click only closes the list and the target is
                // ignored; hover never closes it.
                if (cmd != "hover" && CloseList()) return null;
                // "right" may appear anywhere among the arguments. It is removed before PointAt so
                // that it cannot be taken as the target name.
                bool right = cmd == "rclick" || a.Any(s => s.Equals("right", StringComparison.OrdinalIgnoreCase));
                var args = a.Where(s => !s.Equals("right", StringComparison.OrdinalIgnoreCase)).ToArray();
                string e = PointAt(args, out Vector3 world);
                if (e != null) return e;
                MovePointer(world);
                if (cmd == "hover") return null;
                // Two frames with the pointer at rest come before the press.
                Frames(2);
                Press(right ? 1 : 0);
                // The second press is always the left button, three frames after the first press
                // ends.
                if (cmd == "dclick") { Frames(3); Press(0); }
                return null;
            }
            case "wheel":
                if (a.Length < 1) return "wheel up|down";
                // Any word other than "up" scrolls down.
                Input.SetScroll(a[0].ToLowerInvariant() == "up" ? 1f : -1f);
                Frames(2);
                return null;
            case "key":
            {
                if (a.Length < 1) return "key <name>";
                string k = a[0].ToLowerInvariant();
                // enter/return also drive the Submit button and escape/esc drive Cancel. The key
                // name is normalised so "enter" is sent as "return" and "esc" as "escape".
                string button = k == "enter" || k == "return" ? "Submit" : k == "escape" || k == "esc" ? "Cancel" : null;
                string key = k == "enter" ? "return" : k == "esc" ? "escape" : k;
                if (button == "Cancel" && CloseList()) return null;
                // Button and key are held for exactly one frame, then released for one more frame.
                if (button != null) Input.SetButton(button, true);
                Input.SetKey(key, true);
                Frames(1);
                if (button != null) Input.SetButton(button, false);
                Input.SetKey(key, false);
                Frames(1);
                return null;
            }
            case "hold":
            {
                if (a.Length < 2) return "hold <key>... <seconds>";
                // The last argument is the duration and every earlier one a key; all of them are
                // held together. For example, "hold m s 5.5" holds m and s for 5.5 seconds.
                float t = F(a[a.Length - 1]);
                var keys = a.Take(a.Length - 1).Select(s => s.ToLowerInvariant()).ToArray();
                foreach (var k in keys) Input.SetKey(k, true);
                EngineHost.Run(t);
                foreach (var k in keys) Input.SetKey(k, false);
                Frames(1);
                return null;
            }
            case "press":
            {
                if (a.Length < 1) return "press <button>";
                // The pointer is not moved: the button's onClick is invoked directly once it is
                // found shown and enabled.
                var b = FindUi<Button>(a[0], out string e);
                if (b == null) return e;
                if (!b.interactable) return a[0] + " is not enabled";
                b.onClick.Invoke();
                return null;
            }
            case "open": return a.Length < 1 ? "open <dropdown>" : Choose(a[0], null);
            case "choose": return a.Length < 2 ? "choose <dropdown> <option>" : Choose(a[0], a[1]);
            case "type":
            {
                // The whole text is replaced, with the arguments joined by single spaces; no
                // arguments clears it.
                if (!NumberField.gameObject.activeInHierarchy) return "the number input is not open";
                NumberField.text = a.Length > 0 ? string.Join(" ", a) : "";
                return null;
            }
            case "drag": return a.Length < 2 ? "drag <slider> <value>" : Drag(a[0], F(a[1]));
            default: return "unknown command '" + cmd + "' (commands lists them)";
        }
    }

    void MovePointer(Vector3 world)
    {
        // The world point becomes screen pixels through the main camera; the depth is dropped and
        // one frame lets the scene see the move.
        var s = Camera.main.WorldToScreenPoint(world);
        pointer = new Vector3(s.x, s.y, 0);
        Input.SetMousePosition(pointer);
        Frames(1);
    }

    /// <summary>
    /// Button 0 is left, 1 is right; down for one frame, up for one frame.
    /// </summary>
    void Press(int button)
    {
        Input.SetMouseButton(button, true);
        Frames(1);
        Input.SetMouseButton(button, false);
        Frames(1);
    }

    /// <summary>The topmost collider (smallest z) at a world point.</summary>
    public static Collider2D TopAt(Vector2 p)
    {
        // The collider whose transform has the smallest z wins, which is the one nearest the
        // camera at z -10. On a tie the first one found is kept.
        Collider2D top = null;
        foreach (var c in Physics2D.OverlapPointAll(p))
            if (top == null || c.transform.position.z < top.transform.position.z) top = c;
        return top;
    }

    Vector3 ScreenToWorld(Vector3 screen) { var w = Camera.main.ScreenToWorldPoint(screen); w.z = 0; return w; }

    // Where the pointer goes for a target; null or a message.
    string PointAt(string[] a, out Vector3 world)
    {
        world = Vector3.zero;
        string name = a[0];
        // The numbers after the name are the optional local offset; words that are not numbers are
        // skipped.
        var nums = a.Skip(1).Where(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _)).Select(F).ToArray();
        switch (name.ToLowerInvariant())
        {
            case "here": world = ScreenToWorld(pointer); return null;
            case "cell":
            {
                // Cells sit 100 to a row, 4 local units square, from x -200 and y 0 downward. For
                // example, cell 1 is at (-198, -2) and cell 101 is at (-198, -6); cell 32000 is at
                // (198, -1278), inside the detail's 400 x 1280 collider.
                if (nums.Length < 1 || nums[0] < 1 || nums[0] > 32000) return "cell <1..32000>";
                var d = Map.itsMapPointerTracker.itsDetailTransform;
                if (!d.gameObject.activeInHierarchy) return "the map is not open";
                int i = (int)nums[0] - 1;
                world = d.TransformPoint(new Vector3((i % 100) * 4 + 2 - 200, -((i / 100) * 4 + 2), 0));
                return null;
            }
            case "nothing": case "background":
                // The field is scanned in 0.1 steps from the lower left, row by row, for the first
                // point with no collider at all.
                for (float y = -2.7f; y < 3.3f; y += 0.1f)
                    for (float x = -5.3f; x < 5.3f; x += 0.1f)
                        if (Physics2D.OverlapPointAll(new Vector2(x, y)).Length == 0) { world = new Vector3(x, y, 0); return null; }
                return "no empty spot on the field";
        }
        GameObject go;
        // Card names are tried before holder and object names.
        if (ParseCard(name, out int suit, out int rank)) go = Card(suit, rank);
        else
        {
            var h = Holder(name);
            go = h ? h.gameObject : Find(name);
            if (!go) return "no object named " + name;
            // A holder that has cards, is given no offset and has no reachable point of its own is
            // replaced by the card RefCard(-1) returns.
            if (h && nums.Length == 0 && h.RefCardCount() > 0 && Reach(go) == null) go = h.RefCard(-1);
        }
        if (!go.activeInHierarchy) return name + " is not shown";
        // With an offset, the point is taken in the target's local units and is not checked for
        // reachability.
        if (nums.Length >= 2) { world = go.transform.TransformPoint(new Vector3(nums[0], nums[1], 0)); return null; }
        var p = Reach(go);
        if (p == null) return name + " cannot be reached by the pointer";
        world = p.Value;
        return null;
    }

    /// <summary>A point where the object's collider is the topmost one, found by sampling its box.</summary>
    public static Vector3? Reach(GameObject go)
    {
        // Only an enabled BoxCollider2D on an active object can be reached. Only the x scale is
        // used, so uniform scale is assumed.
        var box = go.GetComponent<BoxCollider2D>();
        if (!box || !box.enabled || !go.activeInHierarchy) return null;
        float s = go.transform.lossyScale.x;
        Vector3 c = go.transform.position + new Vector3(box.offset.x * s, box.offset.y * s, 0);
        Vector2 size = box.size * s;
        var hits = new List<Vector3>();
        const int n = 12;
        for (int i = 0; i < n; i++)
            for (int j = 0; j < n; j++)
            {
                // A 12 x 12 grid of cell centres covers the box; a card 0.59 wide is sampled about
                // every 0.049 units.
                var p = c + new Vector3(((i + 0.5f) / n - 0.5f) * size.x, ((j + 0.5f) / n - 0.5f) * size.y, 0);
                if (TopAt(p) == box) hits.Add(p);
            }
        if (hits.Count == 0) return null;
        var mid = new Vector3(hits.Average(h => h.x), hits.Average(h => h.y), 0);
        // The hit nearest the mean of all hits is returned, so the point falls in the visible part
        // of a partly covered object.
        return hits.OrderBy(h => (h - mid).magnitude).First();
    }

    // A shown UI control by name; the type's name may be left off ("Random", "AutoMode").
    T FindUi<T>(string name, out string error) where T : Component
    {
        error = null;
        // Both the name and the name plus the type's name are looked up, e.g. "Random" and
        // "RandomButton". Only objects carrying T count, and the first active one is returned.
        string kind = typeof(T).Name;
        var list = new[] { name, name + kind }.SelectMany(n => Named.TryGetValue(n, out var found) ? found : new List<GameObject>())
                                              .Where(g => g && g.GetComponent<T>()).ToList();
        if (list.Count == 0) { error = "no " + kind.ToLowerInvariant() + " named " + name; return null; }
        var shown = list.FirstOrDefault(g => g.activeInHierarchy);
        // Found but hidden gives "not shown", as distinct from not found at all.
        if (!shown) error = name + " is not shown";
        return shown ? shown.GetComponent<T>() : null;
    }

    string Choose(string name, string option)
    {
        string low = name.ToLowerInvariant();
        // Short aliases for the two console dropdowns.
        if (low == "type" || low == "gametype") name = "GameTypeDropdown";
        else if (low == "history") name = "HistoryDropdown";
        var dd = FindUi<Dropdown>(name, out string e);
        if (dd == null) return e;
        if (!dd.interactable) return name + " is not enabled";
        // Opening only shows the list and remembers it for CloseList.
        if (option == null) { dd.Show(); openList = dd; return null; }
        // An option is matched by exact text first, then read as an index, e.g. "choose Animation
        // 2".
        int i = dd.options.FindIndex(o => o.text == option);
        if (i < 0 && !int.TryParse(option, out i)) return "no option " + option;
        if (i < 0 || i >= dd.options.Count) return name + " has options 0.." + (dd.options.Count - 1);
        // Game types without a rule prefab are refused. BuildRules fills types 0 to 4 and 6, so 5
        // and 7 are refused.
        if (dd == Get<Dropdown>(Console, "itsGameTypeDropdown") && !RulePrefabs[i])
            return "game type " + i + " (" + GameNames[i] + ") is not built in this code";
        // The list is shown, given frames to open, set and then hidden. Setting value raises
        // onValueChanged, which drives the listener added when the dropdown was built.
        dd.Show();
        Frames(5);
        dd.value = i;
        Frames(1);
        dd.Hide();
        Frames(2);
        return null;
    }

    /// <summary>A click or Cancel while a dropdown's list is open only closes the list, as in Unity.</summary>
    bool CloseList()
    {
        // The list counts as open only while its "Dropdown List" child exists.
        if (!openList || !openList.transform.Find("Dropdown List")) return false;
        openList.Hide();
        Frames(2);
        return true;
    }

    string Drag(string name, float target)
    {
        var s = FindUi<Slider>(name, out string e);
        if (s == null) return e;
        if (!s.interactable) return name + " is not enabled";
        // The target is clamped to the slider's range. The value then moves in steps of one
        // twentieth of the range, at least 1, one step per frame while the left button is held.
        // For example, VolumeSlider 0..1000 moves 50 a frame and the colour sliders 0..15 move 1 a
        // frame.
        target = Mathf.Clamp(target, s.minValue, s.maxValue);
        MovePointer(s.transform.position);
        Input.SetMouseButton(0, true);
        Frames(1);
        float step = Mathf.Max(1f, (s.maxValue - s.minValue) / 20f);
        while (s.value != target && !EngineHost.Quitting)
        {
            s.value = s.value < target ? Mathf.Min(target, s.value + step) : Mathf.Max(target, s.value - step);
            Frames(1);
        }
        Input.SetMouseButton(0, false);
        Frames(1);
        return null;
    }

    // ---- what the player sees ----

    string Sounds()
    {
        // Runs of the same clip name are collapsed, e.g. CardOn, CardOn, CardMove prints "sounds:
        // CardOn x2 CardMove"; a missing clip prints "?".
        var played = EngineHost.TakePlayed();
        if (played.Count == 0) return "";
        var sb = new StringBuilder("sounds:");
        for (int i = 0; i < played.Count;)
        {
            string n = played[i].clip ? played[i].clip.name : "?";
            int j = i;
            while (j < played.Count && (played[j].clip ? played[j].clip.name : "?") == n) j++;
            sb.Append(' ').Append(n);
            if (j - i > 1) sb.Append(" x").Append(j - i);
            i = j;
        }
        return sb.Append('\n').ToString();
    }

    /// <summary>Reads a NumberDisplay from its digit images; -1 when nothing is shown.</summary>
    public static int Shown(NumberDisplay d)
    {
        // Digits are read from the highest index down, because Digits places index 0 rightmost.
        // Disabled or unknown images are skipped, so suppressed leading zeros add nothing. For
        // example, images [3, 2, off] read 2 then 3, giving 23.
        if (!d || !d.gameObject.activeInHierarchy) return -1;
        var digits = Get<Image[]>(d, "itsDigit");
        var sprites = MsgSpriteProvider.GetDigit();
        int value = -1;
        for (int i = digits.Length - 1; i >= 0; i--)
        {
            if (!digits[i].enabled) continue;
            int k = Array.IndexOf(sprites, digits[i].sprite);
            if (k < 0) continue;
            value = Math.Max(value, 0) * 10 + k;
        }
        return value;
    }

    string CardText(GameObject card, bool selected)
    {
        // Face-down cards are put in parentheses and selected ones get a trailing "*".
        var (s, r, up) = card.GetComponent<GameCardController>().RefCardType();
        string t = up ? CardName(s, r) : "(" + CardName(s, r) + ")";
        return selected ? t + "*" : t;
    }

    /// <summary>
    /// Each channel is scaled from 0..1 to 0..255 and rounded.
    /// </summary>
    static string Rgb(Color c) => Mathf.RoundToInt(c.r * 255) + "," + Mathf.RoundToInt(c.g * 255) + "," + Mathf.RoundToInt(c.b * 255);

    /// <summary>What a player would see now (without the sounds).</summary>
    public string View()
    {
        var sb = new StringBuilder();
        if (Banner) sb.Append("banner\n");
        if (Bye.activeInHierarchy) sb.Append("bye plate\n");

        // Console.
        var typeDrop = Get<Dropdown>(Console, "itsGameTypeDropdown");
        sb.Append("console:");
        // "-" when the game type dropdown is hidden.
        sb.Append(typeDrop.gameObject.activeInHierarchy ? " " + GameNames[typeDrop.value] : " -");
        int number = Shown(Get<NumberDisplay>(Console, "itsGameNumberDisplay"));
        if (number >= 0) sb.Append(" #").Append(number);
        // The move count is printed even when the display is hidden, as -1.
        sb.Append(" | moves ").Append(Shown(Get<NumberDisplay>(Console, "itsCardMoveDisplay")));
        int record = Shown(Get<NumberDisplay>(Console, "itsGameRecordDisplay"));
        // The record display is shared: which title image is enabled decides whether it is
        // labelled record or goal.
        if (record >= 0)
        {
            if (Get<Image>(Console, "itsGameRecordTitle").enabled) sb.Append(" | record ").Append(record);
            else if (Get<Image>(Console, "itsGoalCountTitle").enabled) sb.Append(" | goal ").Append(record);
        }
        // The console buttons are listed in ConsoleButtonNames order, with "Button" removed from
        // each name.
        var on = ConsoleButtons.Where(b => b.interactable).Select(b => b.name.Replace("Button", "")).ToList();
        sb.Append(" | enabled: ").Append(on.Count > 0 ? string.Join(" ", on) : "-");
        var history = Find("HistoryDropdown").GetComponent<Dropdown>();
        // The first history option is left out.
        if (history.interactable) sb.Append(" | history: ").Append(string.Join(" ", history.options.Skip(1).Select(o => o.text)));
        sb.Append('\n');
        var helpImage = ConsoleHelp.GetComponent<Image>();
        // Shown only when the image is enabled and not fully transparent.
        if (helpImage.enabled && helpImage.color.a > 0) sb.Append("console help shown\n");

        // Board.
        foreach (var h in Holders)
        {
            sb.Append("  ").Append(h.name);
            // Mark letters follow the mark order spade, heart, diamond, club; that is "SHDC", not
            // the suit order "SHCD". Marks outside 0..3, such as the 8 of single goals, print
            // nothing.
            if (h.itsMarkType >= 0 && h.itsMarkType < 4) sb.Append('(').Append("SHDC"[h.itsMarkType]).Append(')');
            sb.Append(':');
            // Every card from index sel to the top is starred, e.g. with 5 cards and sel 3 the top
            // two are.
            int n = h.RefCardCount(), sel = h.RefSelectIndex();
            if (n == 0) sb.Append(" -");
            for (int i = 0; i < n; i++) sb.Append(' ').Append(CardText(h.RefCard(i), i >= sel));
            sb.Append('\n');
        }
        // The tracker's sprite is matched against all 52 card guides to name the card.
        var tracker = CardTrackerObject.GetComponent<SpriteRenderer>();
        if (tracker.enabled && tracker.sprite)
        {
            var cs = Master.GetComponent<CardSpriteProvider>();
            for (int s = 0; s < 4; s++)
                for (int r = 0; r < 13; r++)
                    if (cs.GetCardGuide(s, r) == tracker.sprite) sb.Append("card guide: ").Append(CardName(s, r)).Append('\n');
        }

        // Dialogs.
        if (NumberInput.gameObject.activeInHierarchy)
            sb.Append("number input: [").Append(NumberField.text).Append("]")
              .Append(Find("AcceptButton").GetComponent<Button>().interactable ? " accept enabled" : "").Append('\n');
        if (Map.gameObject.activeInHierarchy) ViewMap(sb);
        if (Prefs.gameObject.activeInHierarchy) ViewPrefs(sb);
        if (Rules.gameObject.activeInHierarchy) sb.Append("rule dialog").Append(Closable(Rules)).Append(":\n").Append(Rules.itsRuleField.text.TrimEnd()).Append('\n');
        if (Help.gameObject.activeInHierarchy)
        {
            // The current page is the first page button that is not interactable; if there is
            // none, it prints page 0.
            int page = Array.FindIndex(Help.itsPageButton, b => !b.GetComponent<Button>().interactable);
            sb.Append("help dialog").Append(Closable(Help)).Append(" page ").Append(page + 1).Append(":\n").Append(Help.itsHelpField.text.TrimEnd()).Append('\n');
        }
        var result = Result.transform.Find("ResultPanel");
        if (result.gameObject.activeInHierarchy) sb.Append("result splash\n");

        sb.Append("background: ").Append(Rgb(Backdrop.GetComponent<SpriteRenderer>().color));
        var cursor = EngineHost.CursorTexture;
        sb.Append(" | cursor: ").Append(cursor ? cursor.name : "-").Append('\n');
        return sb.ToString();
    }

    /// <summary>
    /// Only the dialog's direct child named CloseButton is checked.
    /// </summary>
    string Closable(DialogManager d) => d.transform.Find("CloseButton").GetComponent<Button>().interactable ? " (CloseButton enabled)" : "";

    void ViewMap(StringBuilder sb)
    {
        sb.Append("map dialog").Append(Closable(Map)).Append(": ").Append(Map.itsGameTypeText.text)
          .Append(" | deals tried ").Append(Map.itsNumberTotalText.text).Append(" cleared ").Append(Map.itsNumberClearText.text)
          .Append(" rate ").Append(Map.itsNumberRateText.text).Append(" cover ").Append(Map.itsNumberCoverText.text)
          .Append(" | games ").Append(Map.itsGameTotalText.text).Append(" cleared ").Append(Map.itsGameClearText.text)
          .Append(" rate ").Append(Map.itsGameRateText.text).Append('\n');
        var tr = Map.itsMapPointerTracker;
        // Printed only when the cell text is not empty; the note appears only while the
        // move-number help is shown.
        if (tr.itsInfoText.text != "") sb.Append("map cell: ").Append(tr.itsInfoText.text).Append(tr.itsMoveNumberHelp.activeSelf ? " (right click to choose)" : "").Append('\n');
        if (tr.itsMoveNumberObject.activeSelf) sb.Append("map chosen: ").Append(tr.itsMoveNumberText.text).Append('\n');
        foreach (var n in new[] { "ForgetButton", "RestoreButton" })
            if (Find(n).GetComponent<Button>().interactable) sb.Append(n).Append(" enabled\n");
    }

    void ViewPrefs(StringBuilder sb)
    {
        // Prints the option text, or the raw index when it is out of range.
        string D(Dropdown d) => d.value >= 0 && d.value < d.options.Count ? d.options[d.value].text : d.value.ToString();
        var p = Prefs;
        sb.Append("prefs dialog").Append(Closable(p)).Append(": card texture ").Append(D(p.itsCardTextureDropdown))
          .Append(" | animation ").Append(D(p.itsAnimationDropdown))
          .Append(" | back colour ").Append(D(p.itsColorSelectDropdown))
          .Append(" R").Append(p.itsColorSelectSliderR.value).Append(" G").Append(p.itsColorSelectSliderG.value).Append(" B").Append(p.itsColorSelectSliderB.value)
          .Append(p.itsColorSelectSliderR.interactable ? "" : " (fixed)")
          .Append(" sample ").Append(Rgb(p.itsColorSelectSample.color))
          .Append(" | challenge ").Append(D(p.itsChallengeModeDropdown))
          .Append(" | auto ").Append(D(p.itsAutoModeDropdown))
          .Append(" | console help ").Append(D(p.itsConsoleHelpDropdown))
          .Append(" | volume ").Append(volumeText.text).Append('\n');
        if (prefsHelpText.text != "") sb.Append("prefs help: ").Append(prefsHelpText.text.TrimEnd()).Append('\n');
    }
}
