// The host's scene wiring and prefabs, as the Unity editor would hold them: the panels' buttons,
// the prefabs behind each AssetReference and address, the effect, item, tool and gesture assets,
// and the "Tutorial" scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using GestureRecognizer;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

public partial class Host
{
    /// <summary>Each panel's buttons: the click name each sends, and "=field" for the panel's
    /// Button field that holds it.</summary>
    static readonly Dictionary<Type, string[]> panelButtons = new Dictionary<Type, string[]>
    {
        { typeof(StartPanel), new[] { "NEW", "CONTINUE=continueBtn", "OPEN_ABT", "CLOSE_ABT" } },
        { typeof(GeneralPopupPanel), new[] { "YES=confirmBtn", "NO=cancelBtn", "YES=okBtn" } },
        { typeof(AchievementPanel), new[] { "CLOSE" } },
        { typeof(ObjectUnlockPanel), new[] { "CLOSE" } },
        { typeof(NewsPaperPanel), new[] { "CLOSE" } },
        { typeof(ChapterSelectPanel), new[] { "CLOSE" } },
        { typeof(EndingProgressPanel), new[] { "CLOSE" } },
        { typeof(RewardPanel), new[] { "CLOSE=button" } },
        { typeof(ShopPanel), new[] { "AD", "CLOSE" } },
        { typeof(GameOverPanel), new[] { "SKIP", "CONTINUE=continueBtn" } },
        { typeof(CollectionPanel), new[] { "CLOSE", "CLOSE_DESC" } },
        { typeof(DialoguePanel), new[] { "SKIP", "FORCE_CLOSE" } },
        { typeof(PausePanel), new[] { "RESUME", "AUDIO", "EXIT=closeBtn" } },
        { typeof(BillPanel), new[] { "SKIP", "CLOSE" } },
        { typeof(CutscenePanel), new[] { "SKIP", "CLOSE" } },
    };

    /// <summary>The parts of each prefab: "path:kinds", kinds T text, I image, M image with its art,
    /// B button, U UIObject, C CanvasGroup, S sprite renderer, H hidden; "." is the prefab's root; a
    /// later part is drawn over an earlier one.</summary>
    static readonly Dictionary<string, string> prefabParts = new Dictionary<string, string>
    {
        { "AchievementPanel.achivObjAsset", ".:U achvTitle:T achvDesc:T achvPerText:T achvIcon:I achvPerImg:I" },
        { "ActionBarView.monitorObj", ".:U colorIcon:I actionIcon:I special:G special/NONE:MH special/FLIPX:MH special/FLIPY:MH special/FLIPXY:MH" },
        { "BillPanel.billObj", ".:UC entryName:T entryValue:T" },
        { "ChapterSelectPanel.chapterSelectObj", ".:U button:B chapterName:T progressTxt:T progressTitle:T lockedOverlay:M lockedOverlay/lockOverlayText:T progressBtn:B chapterImg:I chapterImgBg:I completeMark:M" },
        { "ChapterSelectPanel.chapterProgressObj", ".:U" },
        { "CollectionPanel.itemObject", ".:BI img:I block:M" },
        { "EndingProgressPanel.progressObj", ".:UB endingIcon:I" },
        { "NewsPaperPanel.newsObj", ".:UI header:T content:T flavorBg:I flavorBg/flavor:T" },
        { "ShopPanel.itemObject", ".:U price:T img:I desc:T name:T buy:B equipe:B unequipe:B qty:T lockedBg:IH lockedBg/locked:T" },
        { "ToolHUD.panelObj", ".:UB icon:I qty:T" },
    };

    /// <summary>Makes a prefab (an asset, out of play) from its parts.</summary>
    static GameObject Prefab(string name, string parts)
    {
        // Switches Engine.buildingScene to AssetScene while the prefab is made and puts the saved
        // value back before returning, so Prefab can run in the middle of Build.
        string scene = Engine.buildingScene;
        Engine.buildingScene = Engine.AssetScene;
        var root = new GameObject(name);
        // Each part is "path:kinds". For example, "lockedBg/locked:T" finds or makes lockedBg,
        // then makes locked under it with a text.
        foreach (string part in parts.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] pair = part.Split(':');
            GameObject go = root;
            if (pair[0] != ".")
            {
                foreach (string step in pair[0].Split('/'))
                {
                    // An existing step is reused, so "special" followed by "special/NONE" nest,
                    // and creation order is the drawing order.
                    go = go.transform.Find(step)?.gameObject ?? New(step, go.transform);
                }
            }
            foreach (char kind in pair[1])
            {
                Type type = kind switch { 'T' => typeof(TextMeshProUGUI), 'I' or 'M' => typeof(Image), 'B' => typeof(Button), 'U' => typeof(UIObject), 'C' => typeof(CanvasGroup), 'S' => typeof(SpriteRenderer), _ => null };
                if (type != null && go.GetComponent(type) == null) go.AddComponent(type);
                // The art is named after the node, so PrintTree shows, for example,
                // "lockedOverlay: <lockedOverlay>".
                if (kind == 'M') go.GetComponent<Image>().sprite = new Sprite(go.name);
                // Kinds run in order, so in "IH" the image is added before the node is hidden.
                if (kind == 'H') go.SetActive(false);
            }
        }
        // Every button, hidden ones included, gets an empty caption child, so PrintTree has a
        // "Text" to read.
        foreach (Button button in root.GetComponentsInChildren<Button>(true)) Label(button, "");
        Engine.buildingScene = scene;
        return root;
    }

    void WirePanels()
    {
        foreach (var entry in panelButtons)
        {
            // First throws if a listed panel type has no object in the scene, which stops Build.
            UIPanel panel = sceneRoot.GetComponentsInChildren<UIPanel>(true).First(p => p.GetType() == entry.Key);
            foreach (string spec in entry.Value)
            {
                // For example, "CONTINUE=continueBtn" sends CONTINUE and is stored in continueBtn.
                string[] pair = spec.Split('=');
                PanelButton(panel, pair[0], pair.Length > 1 ? pair[1] : null);
            }
        }
        var reward = Find<RewardPanel>();
        reward.rewardObjects = new List<UIObject>();
        for (int i = 0; i < 3; i++)
        {
            // Each slot is made as an asset, then moved under the panel, so it joins the game
            // scene.
            GameObject slot = Prefab("reward" + i, ".:U icon:I price:T chest:M");
            slot.transform.SetParent(reward.transform, false);
            reward.rewardObjects.Add(slot.GetComponent<UIObject>());
            PanelButton(reward, "CHEST_" + i);
            // The CHEST_i button is made on the panel and then moved under its slot's chest. Click
            // still finds it, since the RewardPanel is still a parent.
            reward.transform.Find("CHEST_" + i).SetParent(slot.transform.Find("chest"), false);
        }
        reward.coinSprite = new Sprite("Coin");
        var bill = Find<BillPanel>();
        bill.levelGoal = Part(bill.transform, "levelGoal");
        bill.coinRemain = Part(bill.transform, "coinRemain");
        var collection = Find<CollectionPanel>();
        collection.filter = New("filter", collection.transform).AddComponent<TMP_Dropdown>();
        // Registering the filter lets "press CollectionPanel/filter N" set the value and send
        // SELECTED_FILTER.
        dropdowns[collection.filter] = () => collection.ProcessClick("SELECTED_FILTER");
        collection.descBg = Overlay(collection, "descBg", "descItemImg", "descItemTitle", "descItemFixCount", "descItemDamageCount");
        // Moving CLOSE_DESC into the hidden descBg means Click finds it only while the description
        // is shown.
        collection.transform.Find("CLOSE_DESC").SetParent(collection.descBg.transform, false);
        var gameOver = Find<GameOverPanel>();
        Overlay(gameOver, "winBanner", "winTitle");
        Overlay(gameOver, "failBanner", "failTitle");
        // Each title's sprite is named after its field, so PrintTree shows which banner is up.
        foreach (Image title in new[] { gameOver.winTitle, gameOver.failTitle }) title.sprite = new Sprite(title.name);
        // The results, CONTINUE with them, lie under panelRoot, which stays hidden during the banner.
        gameOver.panelRoot = Overlay(gameOver, "panelRoot", "panelTitle", "ratingText", "repairPercentText", "progressionTitle", "progressionFill", "progressionText",
            "durationTitle", "durationText", "repairCountTitle", "repairedCountText", "incomeTitle", "totalGainText", "coinLostTitle", "totalLostText").transform;
        // continueBtn, made by PanelButton above, is moved under panelRoot so it shows and hides
        // with the results.
        gameOver.continueBtn.transform.SetParent(gameOver.panelRoot, false);
        var ending = Find<EndingProgressPanel>();
        ending.descPanelObj = Overlay(ending, "descPanelObj", "descTitle", "descContent", "descImg");
        var audio = Find<AudioManager>();
        audio.sourceBgm = New("sourceBgm", audio.transform).AddComponent<AudioSource>();
        // One music source and four effect sources. Build's sound hook ignores only sourceBgm.
        audio.sourceSfxs = Enumerable.Range(0, 4).Select(i => New("sourceSfx" + i, audio.transform).AddComponent<AudioSource>()).ToArray();
        foreach (TutorialHelper helper in sceneRoot.GetComponentsInChildren<TutorialHelper>(true))
        {
            // Each helper shows only its container, which holds its text and click target.
            GameObject container = New("container", helper.transform);
            // PrintHelper and Covered both read whether this container is active.
            container.SetActive(false);
            foreach (FieldInfo field in helper.GetType().GetFields())
            {
                // Every field whose name starts with "container" gets the same container.
                if (field.Name.StartsWith("container")) field.SetValue(helper, container);
                // The dialogue box moves up or down inside the container; the mask stays on its marker.
                else if (field.Name == "panel") field.SetValue(helper, New("panel", container.transform).transform);
                else if (field.FieldType == typeof(Transform)) field.SetValue(helper, New(field.Name, helper.transform).transform);
                else if (field.FieldType == typeof(GameObject) || typeof(Graphic).IsAssignableFrom(field.FieldType) || field.FieldType == typeof(Button))
                {
                    // A GameObject field gets a bare object with a RectTransform; Graphic and
                    // Button fields get a component of their own type. All of these sit in the
                    // container, so they show and hide with it.
                    Component part = New(field.Name, container.transform).AddComponent(field.FieldType == typeof(GameObject) ? typeof(RectTransform) : field.FieldType);
                    field.SetValue(helper, field.FieldType == typeof(GameObject) ? (object)part.gameObject : part);
                    if (part is Button button) Label(button, "OK");
                }
            }
        }
        var dialogue = Find<TutorialDialogueHelper>();
        // The dialogue panel is placed at one of these two points, and PrintHelper compares the
        // panel's position with upPosition.
        dialogue.upPosition.localPosition = Vector3.up * 3f;
        dialogue.downPosition.localPosition = Vector3.up * -3f;
        var pause = Find<PausePanel>();
        pause.volumeOn = new Sprite("volumeOn");
        pause.volumeOff = new Sprite("volumeOff");
        var toolHud = Find<ToolHUD>();
        // The placeholder stays an unparented asset with a single Image.
        toolHud.placeHolder = Prefab("placeHolder", ".:I");
        // What hides the tool HUD: "cover" shows on screen while it is up.
        toolHud.cover = Prefab("cover", ".:M").transform;
        toolHud.cover.SetParent(toolHud.transform, false);
        // The cover starts hidden; once shown, its art prints as "cover: <cover>".
        toolHud.cover.gameObject.SetActive(false);
    }

    /// <summary>A hidden overlay of the panel that holds the parts in the named fields.</summary>
    static GameObject Overlay(UIPanel panel, string name, params string[] fields)
    {
        // The overlay starts hidden. Each named field must be public on the panel's type, and gets
        // a child named after it holding a component of the field's type.
        GameObject overlay = New(name, panel.transform);
        overlay.AddComponent<RectTransform>();
        overlay.SetActive(false);
        foreach (string field in fields)
        {
            FieldInfo f = panel.GetType().GetField(field);
            f.SetValue(panel, New(field, overlay.transform).AddComponent(f.FieldType));
        }
        return overlay;
    }

    UIObject Part(Transform parent, string name)
    {
        // The same row shape as the bill's entries: a UIObject with entryName and entryValue
        // texts.
        GameObject go = Prefab(name, ".:U entryName:T entryValue:T");
        go.transform.SetParent(parent, false);
        return go.GetComponent<UIObject>();
    }

    /// <summary>Sets every AssetReference field of the scene's components to its prefab's key.</summary>
    void WireAssetReferences()
    {
        // Covers all MonoBehaviours, inactive ones included.
        foreach (MonoBehaviour behaviour in sceneRoot.GetComponentsInChildren<MonoBehaviour>(true))
        {
            foreach (FieldInfo field in behaviour.GetType().GetFields().Where(f => f.FieldType == typeof(AssetReference)))
            {
                // The key is "Type.field", for example "ToolHUD.panelObj". prefabParts must hold
                // every such key, or the lookup throws KeyNotFoundException and Build stops.
                string key = behaviour.GetType().Name + "." + field.Name;
                Addressables.Register(key, Prefab(key, prefabParts[key]));
                field.SetValue(behaviour, new AssetReference(key));
            }
        }
    }

    /// <summary>The assets Addressables serves by label: effects, items, tools and gestures.</summary>
    static void BuildAssets()
    {
        foreach (EffectType type in Enum.GetValues(typeof(EffectType)))
        {
            // Effect names starting with "Score" get ScoreEffect, Tool_Effect gets ToolEffect,
            // Item_Broken gets CoinLostEffect, and all others get SimpleParticleEffect.
            Type effect = type.ToString().StartsWith("Score") ? typeof(ScoreEffect) : type == EffectType.Tool_Effect ? typeof(ToolEffect) : type == EffectType.Item_Broken ? typeof(CoinLostEffect) : typeof(SimpleParticleEffect);
            GameObject prefab = Prefab(type.ToString(), ".:");
            prefab.AddComponent(effect);
            Addressables.Register(type.ToString(), prefab, "Effect");
        }
        // One prefab is made per distinct itemImg, plus "placeholder". Distinct runs after Append,
        // so a table row named placeholder still gives only one.
        foreach (string itemImg in ReadColumn("RefItem", "itemImg").Append("placeholder").Distinct())
        {
            GameObject prefab = Prefab(itemImg, "model:S shadow:S");
            var asset = prefab.AddComponent<ItemAsset>();
            asset.model = prefab.transform.Find("model").GetComponent<SpriteRenderer>();
            asset.shadow = prefab.transform.Find("shadow").GetComponent<SpriteRenderer>();
            asset.collider = prefab.AddComponent<PolygonCollider2D>();
            asset.normal = new Sprite("ItemSprite/" + itemImg + ".png");
            asset.damaged = new Sprite("ItemSprite/" + itemImg + "_damaged.png");
            asset.repaired = new Sprite("ItemSprite/" + itemImg + "_repaired.png");
            // Only the placeholder is registered without the "Item" label.
            Addressables.Register("ItemPrefab/" + itemImg + ".prefab", prefab, itemImg == "placeholder" ? new string[0] : new[] { "Item" });
        }
        foreach (string className in ReadColumn("RefTool", "className").Distinct())
        {
            // Each className must name a type in the game's assembly.
            var tool = ScriptableObject.CreateInstance(game.GetType(className));
            tool.name = className;
            Addressables.Register(className, tool, "Tool");
        }
        // Files are sorted by path, so gestures are registered in the same order each run. The id
        // is the file name without its extension.
        foreach (string file in Directory.GetFiles(Path.Combine(Engine.AssetsPath, "Gesture")).OrderBy(f => f))
        {
            string id = Path.GetFileNameWithoutExtension(file);
            Addressables.Register(id, GesturePattern.FromText(id, File.ReadAllText(file)), "Gesture");
        }
    }

    static IEnumerable<string> ReadColumn(string table, string column)
    {
        using var reader = new StreamReader(Path.Combine(Engine.AssetsPath, "Data", table + ".csv"));
        using var csv = new CsvHelper.CsvReader(reader, CultureInfo.InvariantCulture);
        // The first row is read as the header, and values are then taken by column name.
        csv.Read();
        csv.ReadHeader();
        var values = new List<string>();
        while (csv.Read()) values.Add(csv.GetField(column));
        return values;
    }

    void WireGestures()
    {
        var manager = Find<GestureManager>();
        var tutorial = Find<TutorialGestureHelper>();
        // Build hooks this detector's OnRecognize to the manager once the scene is active.
        manager.detector = New("detector", manager.transform).AddComponent<DrawDetector>();
        manager.recognizer = New("recognizer", manager.transform).AddComponent<Recognizer>();
        // The tutorial's own pad, up with its container, knows every gesture.
        tutorial.detector = New("detector", tutorial.container.transform).AddComponent<DrawDetector>();
        // The recognizer sits on the helper, outside the container, and its object starts hidden.
        tutorial.recognizer = New("recognizer", tutorial.transform).AddComponent<Recognizer>();
        // Unlike BuildAssets, these files are not sorted, so pattern order follows
        // Directory.GetFiles.
        tutorial.recognizer.patterns.AddRange(Directory.GetFiles(Path.Combine(Engine.AssetsPath, "Gesture")).Select(f => GesturePattern.FromText(Path.GetFileNameWithoutExtension(f), File.ReadAllText(f))));
        tutorial.recognizer.gameObject.SetActive(false);
    }

    /// <summary>The "Tutorial" scene: a root tagged "Tutorial" with a marker for each MASK_POS
    /// that the tutorial rows name.</summary>
    static void BuildTutorialScene()
    {
        // PrintHelper finds this root by its tag.
        var root = new GameObject("Tutorial") { tag = "Tutorial" };
        int i = 0;
        foreach (string param in ReadColumn("RefTutorial", "helperParam"))
        {
            // Only rows whose helperParam has MASK_POS give a marker, and each marker name is made
            // once.
            if (ClientUtil.StringToStringDictionary(param).TryGetValue("MASK_POS", out string name) && root.transform.Find(name) == null)
            {
                // Markers fill a grid three wide: i = 0 gives (-1, 1), 2 gives (1, 1), 3 gives
                // (-1, 0), and 4 gives (0, 0).
                New(name, root.transform).transform.localPosition = new Vector3(i % 3 - 1, 1 - i / 3, 0);
                // i counts only new markers, so repeated names leave no gaps in the grid.
                i++;
            }
        }
    }
}
