// The host's part of the game, which the Unity editor's scene and prefabs would hold: it builds the
// scene's objects and wiring on the engine stand-in, runs frames, and takes the player's typed
// commands (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GestureRecognizer;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class Host
{
    /// <summary>Seconds of play after each command but wait, so taps and panels settle.</summary>
    public const float CommandSeconds = 0.5f;

    readonly TextWriter output;
    /// <summary>The sound effects played since the last screen.</summary>
    readonly List<string> sounds = new List<string>();
    /// <summary>
    /// Maps each button made by PanelButton to the click name it sends. Click searches only this
    /// map, so a button made any other way can be reached with press but not with click.
    /// </summary>
    readonly Dictionary<Button, string> clickNames = new Dictionary<Button, string>();
    /// <summary>What each dropdown sends when the player picks an option.</summary>
    readonly Dictionary<TMP_Dropdown, Action> dropdowns = new Dictionary<TMP_Dropdown, Action>();
    /// <summary>
    /// The inactive "Game" root that Build makes. Add parents objects under it, Find and every
    /// screen or path lookup search below it, and PathOf stops at it, so printed paths begin at its
    /// children.
    /// </summary>
    Transform sceneRoot;

    public Host(TextWriter output)
    {
        this.output = output;
    }

    /// <summary>
    /// The game's assembly, reached through GameLauncher. Build scans it for the types to put in
    /// the scene, and BuildAssets looks up tool classes in it by name.
    /// </summary>
    static readonly Assembly game = typeof(GameLauncher).Assembly;

    /// <summary>
    /// Walks only the base types, so IsA(X, X) is false. open may be a plain class or an open
    /// generic definition such as MonoSingleton&lt;&gt;. For example, a class deriving
    /// MonoSingleton&lt;AudioManager&gt; matches MonoSingleton&lt;&gt; at its first base, through
    /// GetGenericTypeDefinition.
    /// </summary>
    static bool IsA(Type t, Type open)
    {
        for (Type b = t.BaseType; b != null; b = b.BaseType)
        {
            if (b == open || b.IsGenericType && b.GetGenericTypeDefinition() == open) return true;
        }
        return false;
    }

    /// <summary>Builds the game's scene inactive, wires it, then activates it as a scene loads.</summary>
    public void Build()
    {
        Engine.Reset();
        // Records the clip name of each sound played, with null when there is no clip, but not
        // sounds from AudioManager's music source. AudioManager is looked up on every play, so
        // this depends on WirePanels having set sourceBgm before anything plays. PrintScreen
        // prints the list and then clears it.
        AudioSource.Played += source => { if (source != Find<AudioManager>().sourceBgm) sounds.Add(source.clip?.name); };
        BuildAssets();
        var root = new GameObject("Game");
        // The root stays inactive while every object below is added and its fields wired, and it
        // is switched on in one step near the end of Build.
        root.SetActive(false);
        sceneRoot = root.transform;
        // PrintHelper later uses this camera's WorldToScreenPoint to match tutorial markers
        // against the mask's position.
        new GameObject("Main Camera", typeof(Camera)).transform.SetParent(sceneRoot);
        // Makes one object for each concrete, non-generic game type deriving from MonoSingleton<>,
        // UIPanel, UIHud or TutorialHelper, named after its type. They are sorted by name, so the
        // scene order, and with it the order in which PrintScreen lists panels and huds, is the
        // same on each run.
        foreach (Type t in game.GetTypes().Where(t => !t.IsAbstract && !t.IsGenericType && (IsA(t, typeof(MonoSingleton<>)) || IsA(t, typeof(UIPanel)) || IsA(t, typeof(UIHud)) || IsA(t, typeof(TutorialHelper)))).OrderBy(t => t.Name))
        {
            Add(t.Name, t);
        }
        // LoadingScreen gets a "Container" child, and PrintScreen reads that child's active state
        // to decide whether to print the loading line.
        New("Container", Add("LoadingScreen", typeof(LoadingScreen)).transform);
        var status = Find<ItemStatusHUD>();
        // Each public Graphic field of ItemStatusHUD gets a child named after the field, under one
        // Container, holding a component of the field's own type.
        Transform container = New("Container", status.transform).transform;
        foreach (FieldInfo field in typeof(ItemStatusHUD).GetFields().Where(f => typeof(Graphic).IsAssignableFrom(f.FieldType)))
        {
            field.SetValue(status, New(field.Name, container).AddComponent(field.FieldType));
        }
        var clock = Find<ClockView>();
        // goldenOverlay starts hidden. Its sprite is named after it, so PrintTree shows it once it
        // is shown.
        clock.goldenOverlay = New("goldenOverlay", clock.transform);
        clock.goldenOverlay.AddComponent<Image>().sprite = new Sprite("goldenOverlay");
        clock.goldenOverlay.SetActive(false);
        Add("GameLauncher", typeof(GameLauncher)).GetComponent<GameLauncher>().loadingScreen = Find<LoadingScreen>();
        // The Shop and Pause buttons sit directly under the root, each a UIButton of that type
        // with a captioned Button. PrintScreen prints them with no indent.
        foreach (ButtonType type in new[] { ButtonType.Shop, ButtonType.Pause })
        {
            GameObject go = Add(type.ToString(), typeof(UIButton));
            go.GetComponent<UIButton>().type = type;
            Label(go.GetComponent<Button>(), type.ToString());
        }
        // Order matters here: WireGestures puts the tutorial pad under the gesture helper's
        // container, and that container is only made in WirePanels.
        WirePanels();
        WireAssetReferences();
        WireGestures();
        // The "Tutorial" scene is only registered here; BuildTutorialScene runs when that scene is
        // loaded.
        SceneManager.Register("Tutorial", BuildTutorialScene);
        root.SetActive(true);
        // Only the main detector is wired to GestureManager's recognition handler; the tutorial
        // helper's pad is not hooked up here.
        Find<GestureManager>().detector.OnRecognize.AddListener(Find<GestureManager>().HandleGestureRecognized);
        // One frame runs, so the newly active scene has been updated once before the first
        // command.
        Engine.Frame();
    }

    GameObject Add(string name, Type component)
    {
        GameObject go = New(name, sceneRoot);
        go.AddComponent(component);
        return go;
    }

    /// <summary>
    /// With worldPositionStays false the child keeps its local position, which keeps prefab parts'
    /// offsets when they are moved under new parents.
    /// </summary>
    static GameObject New(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Returns the first T in hierarchy order anywhere under the root, inactive objects included,
    /// or null if there is none.
    /// </summary>
    T Find<T>() where T : Component
    {
        return sceneRoot.GetComponentsInChildren<T>(true).FirstOrDefault();
    }

    /// <summary>
    /// The caption goes in a "Text" child. PrintTree reads it from there for the button line and
    /// skips it as plain text.
    /// </summary>
    static void Label(Button button, string text)
    {
        var label = New("Text", button.transform).AddComponent<TextMeshProUGUI>();
        label.text = text;
    }

    /// <summary>A button under parent that sends clickName to the panel, set into field when named.</summary>
    void PanelButton(UIPanel panel, string clickName, string field = null)
    {
        // The button is named after its field when it has one, otherwise after its click name. So
        // GeneralPopupPanel's two YES buttons become confirmBtn and okBtn while both send YES.
        Button button = New(field ?? clickName, panel.transform).AddComponent<Button>();
        Label(button, clickName);
        clickNames[button] = clickName;
        button.onClick.AddListener(() => panel.ProcessClick(clickName));
        // field must name a public instance field of the panel's type, otherwise GetField gives
        // null and Build stops here.
        if (field != null) panel.GetType().GetField(field).SetValue(panel, button);
    }

    #region Commands
    /// <summary>Runs one typed command; false once the player quits.</summary>
    public bool Execute(string line)
    {
        // Runs of spaces count as one separator. A blank line does nothing and keeps the game
        // going.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        try
        {
            // quit, screen, wait and unknown commands return at once. Only the acting commands
            // fall through to the settle time below.
            switch (words[0])
            {
                case "quit":
                    return false;
                case "screen":
                    Engine.Frame();
                    PrintScreen();
                    return true;
                case "wait":
                    // With no number this throws IndexOutOfRangeException, and with a bad number
                    // FormatException; both are reported as a bad command.
                    Engine.Run(float.Parse(words[1]));
                    return true;
                case "tap":
                    Tap(words[1]);
                    break;
                case "click":
                    Click(words[1], words[2]);
                    break;
                case "press":
                    // -1 means no option was given, so Press looks for a button at the path.
                    Press(words[1], words.Length > 2 ? int.Parse(words[2]) : -1);
                    break;
                case "draw":
                    Draw(words.Skip(1));
                    break;
                case "key":
                    // Key names are matched ignoring case. An unknown name throws
                    // ArgumentException and is reported as a bad command.
                    Input.PressKey(Enum.Parse<KeyCode>(words[1], true));
                    break;
                default:
                    output.WriteLine("unknown command: " + words[0] + " (screen, tap, click, press, draw, key, wait, quit)");
                    return true;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            // Reached for missing words, unparsable numbers or unknown key names. Any other
            // exception thrown from the game is not caught here.
            output.WriteLine("bad command: " + line);
            return true;
        }
        // The settle time runs even when the action was refused as covered or its target wasn't
        // found.
        Engine.Run(CommandSeconds);
        return true;
    }

    void Tap(string viewName)
    {
        // Matches the view's type name ignoring case, with or without the "View" suffix, so "tap
        // clock" and "tap ClockView" both find ClockView. Inactive objects are included, and the
        // first match in hierarchy order wins.
        Component view = sceneRoot.GetComponentsInChildren<MonoBehaviour>(true)
            .FirstOrDefault(v => IsA(v.GetType(), typeof(BaseView<>)) && (v.GetType().Name.Equals(viewName, StringComparison.OrdinalIgnoreCase) || v.GetType().Name.Equals(viewName + "View", StringComparison.OrdinalIgnoreCase)));
        if (view == null)
        {
            output.WriteLine("no view " + viewName);
            return;
        }
        EventSystem.current.pointerOverUI = false;
        // The target is null, so any open panel or tutorial overlay blocks the tap.
        if (Covered(null)) return;
        Engine.Tap(view.gameObject);
    }

    void Click(string panelName, string clickName)
    {
        // The click name must match exactly, while the panel name is matched ignoring case. The
        // p.Key test drops destroyed buttons, and the activeInHierarchy test skips buttons of
        // closed panels or hidden overlays.
        Button button = clickNames.Where(p => p.Value == clickName && p.Key && p.Key.gameObject.activeInHierarchy && p.Key.GetComponentInParent<UIPanel>().GetType().Name.Equals(panelName, StringComparison.OrdinalIgnoreCase))
            .Select(p => p.Key).FirstOrDefault();
        if (button == null) output.WriteLine("no button " + clickName + " on an open " + panelName);
        else PressButton(button);
    }

    void Press(string path, int option)
    {
        // Walks from the root one name per step, among direct children only. A missing step gives
        // null, which stays null through ?. for the remaining steps.
        Transform t = sceneRoot;
        foreach (string step in path.Split('/'))
        {
            // "name#k" is the k-th later sibling of that name, as PathOf prints it.
            string[] part = step.Split('#');
            // For example, "ShopPanel/item#1/buy" takes the second child named item, because
            // Skip(1) passes the first. A non-numeric k throws FormatException and is reported as
            // a bad command.
            t = t?.Cast<Transform>().Where(c => c.name == part[0]).Skip(part.Length > 1 ? int.Parse(part[1]) : 0).FirstOrDefault();
        }
        // A dropdown is used only when an option was given and the dropdown was registered in
        // dropdowns; otherwise the path must lead to an active Button.
        if (option >= 0 && t != null && t.gameObject.activeInHierarchy && t.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown && dropdowns.ContainsKey(dropdown))
        {
            if (Covered(dropdown)) return;
            // The value is set before the action runs, so the panel reads the new choice. For
            // example, "press CollectionPanel/filter 2" picks option 2, then sends
            // SELECTED_FILTER.
            dropdown.value = option;
            dropdowns[dropdown]();
            return;
        }
        Button button = t != null && t.gameObject.activeInHierarchy ? t.GetComponent<Button>() : null;
        if (button == null) output.WriteLine("no button " + path);
        else PressButton(button);
    }

    void PressButton(Button button)
    {
        // Covering is checked first, so a covered button that is also disabled is reported as
        // covered.
        if (Covered(button)) return;
        if (!button.interactable) output.WriteLine("button " + button.name + " is disabled");
        else button.onClick.Invoke();
    }

    void Draw(IEnumerable<string> points)
    {
        // Each point is written "x,y". The stroke is parsed before the cover check, so a malformed
        // stroke is a bad command even when something covers the pad.
        var stroke = points.Select(p => p.Split(',')).Select(p => new Vector2(float.Parse(p[0]), float.Parse(p[1]))).ToList();
        if (Covered(null)) return;
        // While the tutorial's gesture helper is up, its own pad takes the stroke.
        DrawDetector tutorialPad = Find<TutorialGestureHelper>().detector;
        (tutorialPad.isActiveAndEnabled ? tutorialPad : Find<GestureManager>().detector).AddStroke(stroke);
    }

    /// <summary>Whether something covers what the player presses (a button or dropdown; null for a tap or
    /// stroke), printing what: a tutorial click or dialogue helper's overlay covers all but its own button,
    /// the panel opened last (UIManager's list of open panels) all outside it, and an active image named
    /// locked... drawn after a button (a later sibling) that button.</summary>
    bool Covered(Component target)
    {
        // Anything inside a tutorial helper is never covered, so a helper's own button works
        // through its overlay.
        if (target != null && target.GetComponentInParent<TutorialHelper>() != null) return false;
        // Reads UIManager's private static list of open panels through reflection, by the field's
        // exact name.
        var open = (List<UIPanel>)typeof(UIManager).GetField("opendedPanels", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        string cover = null;
        // Any shown helper container except the gesture helper's blocks everything outside the
        // helpers, so strokes still reach the pad during a gesture step.
        if (sceneRoot.GetComponentsInChildren<TutorialHelper>().Any(h => !(h is TutorialGestureHelper) && h.transform.Find("container").gameObject.activeSelf)) cover = "the tutorial's overlay is up";
        else if (open.Count > 0 && target?.GetComponentInParent<UIPanel>() != open.Last()) cover = "the " + open.Last().GetType().Name + " is in the way";
        else if (target != null && target.transform.parent.Cast<Transform>().SkipWhile(c => c != target.transform).Any(c => c.name.StartsWith("locked") && c.gameObject.activeSelf && c.GetComponent<Image>())) cover = target.name + " is locked";
        // The checks run in order: tutorial overlay, topmost open panel, then lock. For a null
        // target any open panel blocks. The lock check looks at the target and its later siblings,
        // so an active Image named lockedBg after a button blocks it.
        if (cover != null) output.WriteLine(cover);
        return cover != null;
    }
    #endregion

    #region Screen
    void PrintScreen()
    {
        LoadingScreen loading = Find<LoadingScreen>();
        if (loading.transform.Find("Container").gameObject.activeSelf)
        {
            // The fill is shown as a truncated percentage: 0.456 prints 45%.
            output.WriteLine("loading " + loading.display.text + " " + (int)(loading.fillBar.fillAmount * 100) + "%");
        }
        foreach (UIPanel panel in sceneRoot.GetComponentsInChildren<UIPanel>().Where(p => p.gameObject.activeInHierarchy))
        {
            output.WriteLine("panel " + panel.GetType().Name);
            PrintTree(panel.transform, "  ");
        }
        // Without includeInactive, only huds on active objects are listed.
        foreach (UIHud hud in sceneRoot.GetComponentsInChildren<UIHud>())
        {
            output.WriteLine("hud " + hud.GetType().Name);
            PrintTree(hud.transform, "  ");
        }
        foreach (MonoBehaviour view in sceneRoot.GetComponentsInChildren<MonoBehaviour>().Where(v => IsA(v.GetType(), typeof(BaseView<>))))
        {
            // Every view type needs a public SpriteRenderer field named viewRenderer. A hidden
            // renderer hides the whole view, a null one is still printed, and grey marks a view as
            // not interactable.
            var renderer = (SpriteRenderer)view.GetType().GetField("viewRenderer").GetValue(view);
            if (renderer != null && !renderer.gameObject.activeInHierarchy) continue;
            output.WriteLine("view " + view.GetType().Name + (renderer != null && renderer.color == Color.grey ? " (not interactable)" : ""));
            PrintTree(view.transform, "  ");
        }
        foreach (UIButton button in sceneRoot.GetComponentsInChildren<UIButton>())
        {
            PrintTree(button.transform, "");
        }
        // A non-null name is taken to mean the Tutorial scene is loaded.
        if (SceneManager.GetSceneByName("Tutorial").name != null) output.WriteLine("scene Tutorial");
        // Each helper's tree is printed even when its container is hidden, but PrintTree skips
        // inactive nodes, so only shown parts appear.
        foreach (TutorialHelper helper in sceneRoot.GetComponentsInChildren<TutorialHelper>())
        {
            PrintHelper(helper);
            PrintTree(helper.transform, "");
        }
        Color line = Find<GestureManager>().detector.lineColor;
        // Nothing is printed for white. Yellow and cyan are printed by name, and any other colour
        // through ToString.
        if (line != Color.white) output.WriteLine("pad line colour " + (line == Color.yellow ? "yellow" : line == Color.cyan ? "cyan" : line.ToString()));
        AudioSource music = Find<AudioManager>().sourceBgm;
        output.WriteLine("music " + (music.isPlaying ? music.clip.name : "none") + ", sounds " + string.Join(" ", sounds));
        // Cleared after printing, so each screen lists only the sounds since the previous one.
        sounds.Clear();
        output.WriteLine("time " + Time.time.ToString("F1") + (Time.timeScale == 0f ? " (paused)" : ""));
    }

    /// <summary>While a tutorial helper is up: "tutorial click|dialogue up|down|gesture ID", then "mask on MARKER" or "no mask".</summary>
    void PrintHelper(TutorialHelper helper)
    {
        // Nothing is printed while the helper's container is hidden.
        if (!helper.transform.Find("container").gameObject.activeSelf) return;
        // For example, TutorialDialogueHelper prints as "tutorial dialogue".
        string line = "tutorial " + helper.GetType().Name.Replace("Tutorial", "").Replace("Helper", "").ToLower();
        // "up" only when the panel sits exactly on upPosition, which WirePanels puts three units
        // above the helper.
        if (helper is TutorialDialogueHelper dialogue) line += dialogue.panel.position == dialogue.upPosition.position ? " up" : " down";
        if (helper is TutorialGestureHelper) line += " " + typeof(TutorialGestureHelper).GetField("gestureRefId", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(helper);
        else
        {
            // Every helper other than the gesture helper needs a public GameObject field named
            // buttonMaskObj.
            GameObject mask = (GameObject)helper.GetType().GetField("buttonMaskObj").GetValue(helper);
            // Finds the Tutorial-tagged root's child whose screen point lies within 1 unit of the
            // mask. With no Tutorial scene, or no match, the mask's raw position is printed
            // instead.
            Transform marker = GameObject.FindGameObjectWithTag("Tutorial")?.transform.Cast<Transform>()
                .FirstOrDefault(m => Vector3.Distance(Find<Camera>().WorldToScreenPoint(m.position), mask.transform.position) < 1f);
            line += !mask.activeSelf ? ", no mask" : ", mask on " + (marker != null ? marker.name : mask.transform.position.ToString());
        }
        output.WriteLine(line);
    }

    /// <summary>Prints the visible texts, sprites and buttons under t, one a line.</summary>
    void PrintTree(Transform t, string indent)
    {
        // Includes t itself and walks only active descendants. A node with several matching
        // components prints several lines.
        foreach (Transform node in t.GetComponentsInChildren<Transform>())
        {
            string path = PathOf(node);
            // The bracketed path is exactly what press accepts.
            if (node.GetComponent<Button>() is Button button)
            {
                string label = node.Find("Text")?.GetComponent<TextMeshProUGUI>()?.text;
                output.WriteLine(indent + "[" + path + "] " + label + (button.interactable ? "" : " (disabled)"));
            }
            // A button's own "Text" caption is skipped because the button line already shows it.
            // Line breaks print as " / ".
            if (node.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI text && text.enabled && !string.IsNullOrEmpty(text.text) && !(node.name == "Text" && node.parent.GetComponent<Button>()))
            {
                output.WriteLine(indent + node.name + ": " + text.text.Replace("\n", " / "));
            }
            if (node.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown)
            {
                // " N" marks that the path takes an option index, as in press PATH N. Options are
                // numbered from 0, with the current value shown.
                output.WriteLine(indent + "[" + path + " N] " + string.Join(", ", dropdown.options.Select((o, i) => i + " " + o.text)) + " (picked " + dropdown.value + ")");
            }
            if (node.GetComponent<Image>() is Image image && image.enabled && (image.sprite != null || image.fillAmount < 1f))
            {
                // A partial fill shows as a truncated percentage: 0.75 prints 75%.
                output.WriteLine(indent + node.name + ":" + (image.sprite != null ? " <" + image.sprite.name + ">" : "") + (image.fillAmount < 1f ? " " + (int)(image.fillAmount * 100) + "%" : ""));
            }
            if (node.GetComponent<SpriteRenderer>() is SpriteRenderer sprite && sprite.sprite != null)
            {
                output.WriteLine(indent + node.name + ": <" + sprite.sprite.name + ">");
            }
        }
    }

    string PathOf(Transform t)
    {
        // Counts earlier siblings with the same name: the third child named item prints as
        // "item#2", and the first stays "item".
        int before = t.parent == null ? 0 : t.parent.Cast<Transform>().TakeWhile(c => c != t).Count(c => c.name == t.name);
        string name = before > 0 ? t.name + "#" + before : t.name;
        // Recurses up to the scene root, whose children start the path. A node without a parent
        // prints as its name alone.
        return t.parent == sceneRoot || t.parent == null ? name : PathOf(t.parent) + "/" + name;
    }
    #endregion
}
