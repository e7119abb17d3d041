// Unity's part that is not rebuilt: the scenes. Unity loads "SceneLoad" and "SceneMain" from scene files;
// here each is made in code. A serialized reference field that the scene would set gets a new child object
// holding that type, filled the same way, unless the table below names what it holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PathologicalGames;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds the two scenes in code for the SceneManager, which calls the registered builder when a
/// scene of that name loads. Each builder resets the per-scene state, makes the root objects, then
/// fills their serialized reference fields by reflection. Fill, FillFields, New and Get call one
/// another recursively, and the tables above choose, field by field, whether the value is a prefab,
/// a component on another field's object, an empty field, a root object or an array of a set
/// length. For SceneMain, the game's concrete MonoBehaviour field types become shared singletons
/// before any filling. Then the panels are hidden and the background sprites are pointed at the
/// placeholder collection.
/// </summary>
public static class SceneBuilder
{
    /// Prefab fields, by "Type.field", and the component their prefab holds.
    static readonly Dictionary<string, Type> Prefabs = new Dictionary<string, Type>
    {
        ["SceneLoad.PrefabPlatformPc"] = null,
        ["SceneLoadCode.PrefabSpriteLoad"] = typeof(tk2dSprite),
        ["GoalList.PrefabGoalItem"] = typeof(GoalItem),
        ["PacksBehaviour.PrefabPackGroup"] = typeof(PackGroup),
        ["PacksBehaviour.PrefabPackItem"] = typeof(PackItem),
        ["PacksBehaviour.PrefabPackGroupHeader"] = typeof(PackGroupHeader),
        ["PacksBehaviour.PrefabPackPremiumGroupHeader"] = typeof(PackGroupHeader),
        ["PacksBehaviour.PrefabPackHeader"] = typeof(PackHeader),
        ["PacksBehaviour.PrefabPackManageHeader"] = typeof(PackHeader),
        ["PacksBehaviour.PrefabPackShopGroupHeader"] = typeof(PackHeader),
        ["PacksBehaviour.PrefabPackFeatured"] = typeof(PackFeatured),
        ["PacksBehaviour.PrefabPackFeaturedGroup"] = typeof(PackFeaturedGroup),
        ["PacksBehaviour.PrefabPackProgressHeader"] = typeof(PackProgressHeader),
    };

    /// Fields that stand on another field's object, by "Type.field" and "the other field".
    static readonly Dictionary<string, string> SameObject = new Dictionary<string, string>
    {
        ["SceneLoad.tk2dCameraGame"] = "CameraGame",
        ["SceneMain.tk2dCameraGame"] = "CameraGame",
        ["SceneMain.FingerGesturesDragRecognizer"] = "",
        ["SceneMain.TransformPanelMainPacks"] = "ThePacksBehaviour",
        ["SceneMain.TransformPanelMainOptions"] = "TheOptionsBehaviour",
        ["SceneMain.TransformPanelMainGoals"] = "TheGoalList",
        ["SceneMain.TransformPanelMainCredits"] = "TheCreditsBehaviour",
        ["SceneMain.TransformPanelMainHelp"] = "TheHelpBehaviour",
        ["SceneMain.TransformPanelMainLoadingGame"] = "TheLoadingGameBehaviour",
        ["SceneMain.TransformPanelMainShare"] = "TheShareListBehaviour",
        ["SceneMain.TransformPanelMainStartup"] = "TheStartupBehaviour",
        ["SceneMain.TransformPanelBarGameMenu"] = "TheGameMenuBehaviour",
        ["SceneMain.TransformPanelBarPuzzleMenu"] = "ThePuzzleMenuBehaviour",
        ["SceneMain.TransformPanelBarFinishedMenu"] = "TheFinishedMenuBehaviour",
        ["SceneMain.TransformPanelMessageBox"] = "TheMessageBoxBehaviour",
        ["SceneMain.TransformPanelPopupMessage"] = "ThePopupMessageBehaviour",
        ["SceneMain.TransformPanelPopupProgress"] = "ThePopupProgressBehaviour",
        ["SceneMain.TransformPanelStars"] = "TheStarsBehaviour",
        ["SceneMain.TransformPanelNorvitiaAdBanner"] = "TheNorvitiaAdBanner",
        ["SceneMain.TransformPanelNorvitiaAdInterstitial"] = "TheNorvitiaAdInterstitial",
    };

    /// Objects the code shows and hides, by "Type.field", and the fields built inside them.
    static readonly Dictionary<string, string> Inside = new Dictionary<string, string>
    {
        ["PackGroup.GoBanner"] = "LabelBanner SpriteBanner",
        ["PackItem.TextProgress"] = "TextProgressShadow",
        ["PackGroupHeader.GoButtonBuy"] = "LabelButtonBuy",
        ["PacksBehaviour.GoGameOptions"] = "LabelNumPieces LabelSize LabelMessage LabelButtonPlay LabelDescription LabelPremiumPuzzle Label2ndStar Label3rdStar ToggleRotate",
    };

    /// Fields the scene leaves empty (the code sets them while it runs).
    static readonly HashSet<string> Empty = new HashSet<string>
    {
        "PacksBehaviour.ScrollableAreaFeatured", "GuiAnchor.CameraGame", "GuiAnchor.tk2dCamera", "GuiAnchor.AnchoriPhoneX",
        "GameMenuBehaviour.LastActiveButton", "OptionsBehaviour.CurrentPieceSetItem", "OptionsBehaviour.CurrentBackgroundItem",
        "OptionsBehaviour.AskBackgroundItem", "OptionsBehaviour.DownloadingBackgroundItem",
    };

    /// Objects that stand at the root of the scene (kept across loads by their own code).
    static readonly HashSet<string> Roots = new HashSet<string> { "SceneLoad.ThePackDownloadManager" };

    /// Lengths of serialized arrays, by "Type.field"; others are empty.
    static readonly Dictionary<string, int> ArrayLengths = new Dictionary<string, int>
    {
        ["PacksBehaviour.SpriteStars"] = 3,
    };

    /// The checkboxes' messages to their panel, by "Type.field".
    static readonly Dictionary<string, string> ToggleMessages = new Dictionary<string, string>
    {
        ["OptionsBehaviour.ToggleFullscreen"] = "CheckedFullscreen",
        ["OptionsBehaviour.ToggleLargePuzzleArea"] = "CheckedPuzzleArea",
        ["OptionsBehaviour.TogglePieceShadow"] = "OnTogglePieceShadow",
        ["PacksBehaviour.ToggleRotate"] = "OnToggleRotation",
    };

    /// The options' bundled backgrounds (the scene's data).
    static readonly string[] Backgrounds = { "ScBackground-01", "ScBackground-02", "ScBackground-03" };
    /// The options' backgrounds that are downloaded from the asset host (stubs/cdn) when chosen.
    static readonly string[] DownloadableBackgrounds = { "ScBackground-04" };

    /// <summary>
    /// Holds one component per type for the scene being built. New returns this object for every
    /// field of that type on any component, so SceneMain's field and a field of the same type on a
    /// panel both point at one object. It is reset at the start of each build and must be set
    /// before New runs.
    /// </summary>
    static Dictionary<Type, Component> singletons;
    /// <summary>
    /// Parent of the prefab objects that FillFields makes; it is marked isPrefab and replaced at
    /// each build.
    /// </summary>
    static GameObject prefabRoot;

    /// <summary>
    /// Must run before either scene is loaded; it replaces any earlier builders registered under
    /// the same names.
    /// </summary>
    public static void Register()
    {
        SceneManager.sceneBuilders["SceneLoad"] = BuildSceneLoad;
        SceneManager.sceneBuilders["SceneMain"] = BuildSceneMain;
    }

    static void BuildSceneLoad()
    {
        // In SceneLoad the map stays empty, so every field there gets its own new object.
        singletons = new Dictionary<Type, Component>();
        prefabRoot = new GameObject("Prefabs") { isPrefab = true };
        // Added without Fill, so its serialized fields are not filled here.
        new GameObject("NorvitiaNetwork").AddComponent<NorvitiaNetwork>();
        Fill(new GameObject("SceneLoadCode").AddComponent<SceneLoadCode>());
        Fill(new GameObject("SceneLoad").AddComponent<SceneLoad>());
    }

    static void BuildSceneMain()
    {
        singletons = new Dictionary<Type, Component>();
        prefabRoot = new GameObject("Prefabs") { isPrefab = true };
        new GameObject("PoolMain").AddComponent<SpawnPool>();
        GameObject main = new GameObject("SceneMain");
        SceneMain sm = main.AddComponent<SceneMain>();
        // the scene's singletons first, so that every field of their type points at the one object
        foreach (FieldInfo f in Fields(typeof(SceneMain)))
            if (f.FieldType.IsSubclassOf(typeof(MonoBehaviour)) && !f.FieldType.IsAbstract && f.FieldType.Assembly == typeof(SceneMain).Assembly && !SameObject.ContainsKey("SceneMain." + f.Name))
                singletons[f.FieldType] = Make(main.transform, f.Name, f.FieldType);
        // Set before Fill(sm), so FillFields sees a value and skips this field rather than
        // applying its SameObject entry.
        sm.FingerGesturesDragRecognizer = main.AddComponent<DragRecognizer>();
        main.AddComponent<TapRecognizer>();
        // The singletons' own fields are filled first. Each singleton is filled only here, because
        // a later New that returns it does not fill it again. Fill(sm) then assigns SceneMain's
        // singleton-typed fields, since New hands back these same objects.
        foreach (Component c in singletons.Values.ToArray()) Fill(c);
        Fill(sm);
        // Not in singletons and never passed to Fill, so its serialized fields stay as the
        // component leaves them.
        Make(main.transform, "NorvitiaAccounts", typeof(NorvitiaAccountsBehavior)); // awake on an active object; its panel is TransformPanelMainNorvitiaAccounts
        // the panels wait hidden until shown
        foreach (FieldInfo f in typeof(SceneMain).GetFields().Where(f => f.Name.StartsWith("TransformPanel")))
        {
            // Every public TransformPanel field must have been set by Fill(sm), through its
            // SameObject entry, or this line throws.
            var panel = (Transform)f.GetValue(sm);
            panel.localPosition = new Vector3(0, NorvitiaPanel.HIDDEN_Y, 0);
            panel.gameObject.SetActive(false);
        }
        // the background collection: one material, and the backgrounds' art size (missing art: blank)
        sm.ScDataBackground.materials = new[] { new Material((Shader)null) };
        // Only the bundled backgrounds get placeholders, each one 2048 by 1536, in table order, so
        // sprite index 0 below is ScBackground-01.
        foreach (string name in Backgrounds) sm.ScDataBackground.AddPlaceholder(name, new Vector3(2048, 1536, 0));
        foreach (tk2dSprite sprite in new[] { sm.SpriteBackground, sm.SpriteUiBackground, sm.SpriteLoadingBackground })
            sprite.SetSprite(sm.ScDataBackground, 0);
    }

    /// <summary>
    /// worldPositionStays is false, so the child sits at local zero under its parent. A GameObject
    /// already has a Transform, so no second Transform is added.
    /// </summary>
    static Component Make(Transform parent, string name, Type type)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return type == typeof(Transform) ? go.transform : go.AddComponent(type);
    }

    /// <summary>
    /// Returns the instance fields that are public or marked SerializeField, which are the fields a
    /// scene file would set.
    /// </summary>
    static IEnumerable<FieldInfo> Fields(Type t) =>
        t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
         .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)));

    /// The types being filled: a field of one of them (a cycle) stays empty.
    static readonly Stack<Type> filling = new Stack<Type>();

    /// Fills the component's serialized reference fields as the scene would.
    static void Fill(Component c)
    {
        Type type = c.GetType();
        // The pop sits in finally so the stack stays balanced if filling throws. The Inside step
        // below runs after the pop.
        filling.Push(type);
        try { FillFields(c, type); }
        finally { filling.Pop(); }
        // The key must start with the type name and a dot, so "PackGroup." does not match
        // "PackGroupHeader.GoButtonBuy". For PackGroup, LabelBanner and SpriteBanner are moved
        // under GoBanner's object, and Get builds any of the three that is still empty.
        foreach (var inside in Inside.Where(i => i.Key.StartsWith(type.Name + ".")))
            foreach (string part in inside.Value.Split(' '))
                Get(c, part).transform.SetParent(Get(c, inside.Key.Substring(type.Name.Length + 1)).transform, false);
        // Runs after the fields are filled, because FillOptions needs ScrollableAreaPieceSet and
        // its Content object.
        if (c is OptionsBehaviour ob) FillOptions(ob);
    }

    static void FillFields(Component c, Type type)
    {
        foreach (FieldInfo f in Fields(type))
        {
            string key = type.Name + "." + f.Name;
            object value = f.GetValue(c);
            // A Unity object counts as set only while its bool conversion is true. Any other
            // non-null value, such as a string or a boxed number, is left alone, so only null
            // references and destroyed Unity objects go on to be filled.
            if ((value is UnityEngine.Object o ? o : value != null) || Empty.Contains(key)) continue;
            Type ft = f.FieldType;
            // A null entry makes a bare object holding only its Transform. The field then gets the
            // prefab object itself or the component of the field's type on it.
            if (Prefabs.TryGetValue(key, out Type holds))
            {
                var prefab = new GameObject(f.Name);
                prefab.transform.SetParent(prefabRoot.transform, false);
                Component pc = holds == null ? prefab.transform : prefab.AddComponent(holds);
                Fill(pc);
                f.SetValue(c, ft == typeof(GameObject) ? prefab : (object)prefab.GetComponent(ft));
            }
            else if (SameObject.TryGetValue(key, out string other))
            {
                // For SceneMain.TransformPanelMainPacks, Get finds or builds ThePacksBehaviour,
                // and the field gets that object's Transform. A missing component, such as
                // tk2dCamera on the camera object, is added.
                GameObject host = other == "" ? c.gameObject : Get(c, other);
                f.SetValue(c, ft == typeof(GameObject) ? host : (object)(host.GetComponent(ft) ?? host.AddComponent(ft)));
            }
            else if (ft == typeof(GameObject))
                f.SetValue(c, Make(c.transform, f.Name, typeof(Transform)).gameObject);
            else if (ft == typeof(Material))
                f.SetValue(c, new Material((Shader)null) { name = f.Name });
            else if (ft.IsArray && ft.GetArrayRank() == 1 && typeof(Component).IsAssignableFrom(ft.GetElementType()))
            {
                // When the key is absent, n stays 0 and the field gets an empty array. For
                // PacksBehaviour.SpriteStars, three elements are made, named SpriteStars0 to
                // SpriteStars2.
                ArrayLengths.TryGetValue(key, out int n);
                Array a = Array.CreateInstance(ft.GetElementType(), n);
                for (int i = 0; i < n; i++) a.SetValue(New(c, f.Name + i, ft.GetElementType()), i);
                f.SetValue(c, a);
            }
            else if (typeof(Component).IsAssignableFrom(ft))
            {
                f.SetValue(c, New(c, f.Name, ft));
                // The object is made and filled under c, then moved to the scene root.
                if (Roots.Contains(key)) ((Component)f.GetValue(c)).transform.SetParent(null, false);
            }
        }
    }

    /// <summary>
    /// The name must be a public instance field of c's type. An empty field is built with New and
    /// stored, and the result is the GameObject that holds the value.
    /// </summary>
    static GameObject Get(Component c, string field)
    {
        FieldInfo f = c.GetType().GetField(field);
        object v = f.GetValue(c);
        if (!(v is UnityEngine.Object o && o)) { v = New(c, field, f.FieldType); f.SetValue(c, v); }
        return v is GameObject g ? g : ((Component)v).gameObject;
    }

    static Component New(Component owner, string name, Type t)
    {
        // Singletons are checked before the cycle guard, so a shared type resolves even while it
        // is being filled.
        if (singletons.TryGetValue(t, out Component s)) return s;
        // Fields typed as the base sprite get a tk2dSprite.
        if (t == typeof(tk2dBaseSprite)) t = typeof(tk2dSprite);
        // Returns null and leaves the field empty. For example, while an A is being filled, a B
        // made inside it gets no A in its A-typed field.
        if (t.IsAbstract || filling.Contains(t)) return null;
        Component made = Make(owner.transform, name, t);
        if (made is tk2dUIToggleControl toggle)
        {
            made.gameObject.AddComponent<tk2dUIItem>();
            toggle.sendMessageTarget = owner.gameObject;
            // TryGetValue writes null into the method name when the table has no entry for this
            // field.
            ToggleMessages.TryGetValue(owner.GetType().Name + "." + name, out toggle.SendMessageOnToggleMethodName);
        }
        if (made is tk2dUIScrollableArea area)
            area.contentContainer = Make(area.transform, "Content", typeof(Transform)).gameObject;
        // Only the game's own types are filled recursively; plug-in components keep their
        // defaults.
        if (t.Assembly == typeof(SceneMain).Assembly) Fill(made);
        return made;
    }

    static void FillOptions(OptionsBehaviour ob)
    {
        for (int i = 0; i < 3; i++)
        {
            // PieceSet is set before Fill, so each of the three rows is built with its index 0, 1
            // or 2 already set.
            var row = (PieceSetItem)Make(ob.ScrollableAreaPieceSet.contentContainer.transform, "PieceSet" + i, typeof(PieceSetItem));
            row.PieceSet = i;
            Fill(row);
        }
        // The list is replaced, bundled names first and then downloadable ones. New fills each
        // item, so uiItem and SpriteSelected exist before BackgroundItem.Start runs.
        ob.ListBackgroundItems = new List<BackgroundItem>();
        foreach (string name in Backgrounds.Concat(DownloadableBackgrounds))
        {
            var item = (BackgroundItem)New(ob, name, typeof(BackgroundItem));
            item.Background = name;
            item.IsDownloadable = DownloadableBackgrounds.Contains(name);
            ob.ListBackgroundItems.Add(item);
        }
    }
}
