// The host's part: the scenes and prefabs of the game built in code (no .unity/.prefab files here), with helpers.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
    // A UI button and the public method its onClick calls, found by "Type.Method"
    public class ButtonWire
    {
        /// <summary>
        /// Always "TypeName.Method", taken from the target's runtime type.
        /// </summary>
        public string mKey;
        public Button mButton;
    }

    /// <summary>
    /// Grows with every Wire call in every scene and is cleared only by RegisterAll. Entries for
    /// buttons destroyed by a scene change stay, and readers skip them through the null check on
    /// mButton.
    /// </summary>
    public static List<ButtonWire> sButtons = new List<ButtonWire>();

    public static void RegisterAll()
    {
        // The list is emptied before any prefab or scene is built, so only buttons from this run
        // are kept.
        sButtons.Clear();
        CreatePrefabs();
        // Each builder runs when Host loads the scene of that name.
        Host.RegisterScene("Start", BuildStart);
        Host.RegisterScene("Menu", BuildMenu);
        Host.RegisterScene("Game", BuildGame);
        Host.RegisterScene("MapEditor", BuildMapEditor);
    }

    // Opens the first scene: the editor directly, anything else through the boot scene
    public static void Open(string scene)
    {
        // The editor skips the boot scene, so none of the managers made in BuildStart exist there.
        if (scene == "MapEditor")
        {
            Host.LoadScene(scene);
            return;
        }
        // "Start" means the menu after boot; any other name, such as "Game", is opened by
        // Boot.Start once the boot scene is built.
        Boot.sNextScene = (scene == "Start") ? "Menu" : scene;
        Host.LoadScene("Start");
    }

    //--------------------------------------------------------------------------------------------
    // helpers
    //--------------------------------------------------------------------------------------------

    // A child at a local position; under a RectTransform it gets a RectTransform too (UI)
    public static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float z = 0)
    {
        // A null parent is not a RectTransform, so root objects get a plain Transform.
        GameObject go = (parent is RectTransform) ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent;
        }
        // Set after parenting, so x, y and z are in the parent's space.
        go.transform.localPosition = new Vector3(x, y, z);
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        return go;
    }

    public static T Obj<T>(string name, Transform parent, float x = 0, float y = 0) where T : Component
    {
        return Obj(name, parent, x, y).AddComponent<T>();
    }

    // A screen canvas: 720 x 1280 canvas units, scaled so that it covers the camera's view
    public static GameObject Canvas(string name, Transform parent)
    {
        // The canvas is placed at z -1. The scale of 0.01 makes 720 by 1280 canvas units span 7.2
        // by 12.8 world units, the same extent as the game's walls at ±3.6 and ±6.4.
        GameObject go = Obj(name, parent, 0, 0, -1);
        RectTransform rect = go.AddComponent<RectTransform>();
        rect.localScale = new Vector3(0.01f, 0.01f, 1);
        rect.sizeDelta = new Vector2(720, 1280);
        go.AddComponent<Canvas>();
        return go;
    }

    /// <summary>
    /// A root object marked to survive scene loads; its children go with it.
    /// </summary>
    public static GameObject Keep(string name)
    {
        GameObject go = Obj(name, null);
        GameObject.DontDestroyOnLoad(go);
        return go;
    }

    /// <summary>
    /// Looks under Resources/Sprites by name, so Fill's sprite fields load the file named after the
    /// field.
    /// </summary>
    public static Sprite Sprite(string name)
    {
        return Resources.Load<Sprite>("Sprites/" + name);
    }

    public static GameObject Label(GameObject go, string text)
    {
        go.AddComponent<Text>().text = text;
        return go;
    }

    // Makes go a button (Image + Button) whose onClick calls target's public method
    public static void Wire(GameObject go, Component target, string method)
    {
        // An Image is added only when missing, so objects made with Obj<Image> keep theirs.
        if (go.GetComponent<Image>() == null)
        {
            go.AddComponent<Image>();
        }
        Button button = go.AddComponent<Button>();
        // The method must be a public instance method with no parameters that returns void. A
        // missing name gives null and a wrong signature fails to bind, and either way building the
        // scene throws here.
        MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
        button.onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, info));
        // The runtime type name is used, so a target of a derived type registers under the derived
        // name.
        sButtons.Add(new ButtonWire { mKey = target.GetType().Name + "." + method, mButton = button });
    }

    public static GameObject Btn(string name, Transform parent, Component target, string method, float x, float y)
    {
        GameObject go = Obj(name, parent, x, y);
        Wire(go, target, method);
        return go;
    }

    // Gives each still-empty public field of an engine type a child named after the field holding
    // that component (a plain child for GameObject, a placeholder for Sprite). Skips arrays, hidden
    // fields and m-prefixed ones without underscore (the scene doesn't fill those).
    public static void Fill(Component c, Transform parent = null)
    {
        // By default, children for the fields go under the component's own object.
        if (parent == null)
        {
            parent = c.transform;
        }
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;
            // Skipped: non-engine types and arrays, fields marked HideInInspector, names like
            // "mFoo" (while "m_Foo" and "stars" are filled), and fields already set. Assignments
            // made before Fill therefore are kept.
            if (!typeof(UnityEngine.Object).IsAssignableFrom(t) || f.IsDefined(typeof(HideInInspector), true)
                || (f.Name.StartsWith("m") && !f.Name.StartsWith("m_")) || (UnityEngine.Object)f.GetValue(c) != null)
            {
                continue;
            }
            if (t == typeof(Sprite))
            {
                // A sprite field is loaded from Sprites/ under the field's own name, not given a
                // child.
                f.SetValue(c, Sprite(f.Name));
            }
            else if (t == typeof(GameObject))
            {
                f.SetValue(c, Obj(f.Name, parent));
            }
            else if (t == typeof(Transform))
            {
                f.SetValue(c, Obj(f.Name, parent).transform);
            }
            else if (typeof(Component).IsAssignableFrom(t))
            {
                // The new child takes the field's name and type. A MonoBehaviour is filled in
                // turn, its children going under that new child.
                Component added = Obj(f.Name, parent).AddComponent(t);
                f.SetValue(c, added);
                if (added is MonoBehaviour)
                {
                    Fill(added);
                }
            }
        }
    }

    static void MainCamera()
    {
        // The camera sits at z -10, looking toward the canvases at z -1 and the world behind them.
        GameObject go = Obj("Main Camera", null, 0, 0, -10);
        go.AddComponent<Camera>();
    }

    /// <summary>
    /// Each tip is given a string reference name and a show limit of 3 before Fill completes its
    /// other fields.
    /// </summary>
    static UseItemTip Tip(string name, Transform parent, string refName, float x, float y)
    {
        UseItemTip tip = Obj<UseItemTip>(name, parent, x, y);
        tip.m_StringRefName = refName;
        tip.m_MaxShowCount = 3;
        Fill(tip);
        return tip;
    }

    /// <summary>
    /// The object is named after its purchase reference, and every shop item shares the key
    /// "IAPItemButton.OnClick", so press picks one by name: "press IAPItemButton.OnClick Spin5".
    /// </summary>
    static IAPItemButton ShopItem(string refName, Transform parent, float x, float y)
    {
        IAPItemButton item = Obj<IAPItemButton>(refName, parent, x, y);
        item.m_IapRefName = refName;
        item.m_ItemCountText = Obj<Text>("Count", item.transform, -60, 0);
        item.m_ItemPriceText = Obj<Text>("Price", item.transform, 60, 0);
        Wire(item.gameObject, item, "OnClick");
        return item;
    }

    //--------------------------------------------------------------------------------------------
    // scene "Start": the managers that live through every scene, then the menu
    //--------------------------------------------------------------------------------------------
    static void BuildStart()
    {
        // First, since its Start loads the tables the others read in theirs
        Keep("GlobalData").AddComponent<GlobalData>();
        Keep("AdManager").AddComponent<AdManager>();

        ItemMgr items = Keep("ItemMgr").AddComponent<ItemMgr>();
        // Ids 1 and 2 are the Spin and Laser items the game scene's item buttons use.
        items.m_ItemSprites = new ItemSpriteData[]
        {
            new ItemSpriteData { m_ItemID = 1, m_SmallIcon = Sprite("Item_Spin_Small"), m_BigIcon = Sprite("Item_Spin") },
            new ItemSpriteData { m_ItemID = 2, m_SmallIcon = Sprite("Item_Laser_Small"), m_BigIcon = Sprite("Item_Laser") },
        };

        Fill(Keep("IAPManager").AddComponent<IAPManager>());

        GuideMgr guide = Keep("GuideMgr").AddComponent<GuideMgr>();
        // The guide's canvas is a child of a kept object, so it survives scene loads with it.
        GameObject guideCanvas = Canvas("GuideCanvas", guide.transform);
        guide.m_Canvas = guideCanvas.GetComponent<Canvas>();
        guide.m_Text = Obj<Text>("GuideText", guideCanvas.transform, 0, -200);

        Fill(Keep("SoundMgr").AddComponent<SoundMgr>());
        Keep("GameCenterMgr").AddComponent<GameCenterMgr>();

        GameObject blackout = Canvas("ScreenSwitchBlackout", null);
        // Canvas() does not keep its object, so the blackout canvas is marked here itself.
        GameObject.DontDestroyOnLoad(blackout);
        ScreenSwitchBlackout switcher = blackout.AddComponent<ScreenSwitchBlackout>();
        // Fill creates m_Image as a child of the canvas, which makes it a RectTransform and allows
        // the size cast on the next line.
        Fill(switcher);
        ((RectTransform)switcher.m_Image.transform).sizeDelta = new Vector2(720, 1280);

        GameObject shopCanvas = Canvas("ShopMgr", null);
        GameObject.DontDestroyOnLoad(shopCanvas);
        ShopMgr shop = shopCanvas.AddComponent<ShopMgr>();
        shop.m_Panel = Obj("ShopPanel", shopCanvas.transform);
        // Three shop items stand 200 apart from y 200 to -200, with a close button at the panel's
        // top right.
        ShopItem("Spin5", shop.m_Panel.transform, 0, 200);
        ShopItem("Laser5", shop.m_Panel.transform, 0, 0);
        ShopItem("Spin20NoAd", shop.m_Panel.transform, 0, -200);
        Btn("CloseBtn", shop.m_Panel.transform, shop, "OnCloseBtn", 250, 400);

        Keep("AutoCollect").AddComponent<AutoCollect>();
        // The boot object alone is not kept, so it is gone when the next scene loads.
        Obj<Boot>("Boot", null);
    }

    //--------------------------------------------------------------------------------------------
    // scene "MapEditor"
    //--------------------------------------------------------------------------------------------
    static void BuildMapEditor()
    {
        MainCamera();
        Transform ui = Canvas("EditorUI", null).transform;

        MapEditor editor = Obj<MapEditor>("MapEditor", null);
        // Each editor text object takes the name of the field that holds it.
        editor.m_CurMapName = Obj<Text>("m_CurMapName", ui, -150, 600);
        editor.m_CurColorCount = Obj<Text>("m_CurColorCount", ui, -150, 560);
        editor.m_DirtySign = Label(Obj("m_DirtySign", ui, 330, 600), "*");
        editor.m_ShiftToUnselectTip = Label(Obj("m_ShiftToUnselectTip", ui, 0, -560), "Shift: unselect");
        editor.m_BallTypeDropdown = Obj<Dropdown>("m_BallTypeDropdown", ui, 200, 500);
        editor.m_ColorTypeDropdown = Obj<Dropdown>("m_ColorTypeDropdown", ui, 200, 440);

        // The nine buttons are wired under "MapEditor.<method>" and stacked at x -300, from y 450
        // down in steps of 60 to -30.
        string[] methods = { "OnLoadMapBtn", "OnCreateMapBtn", "OnSaveMapBtn", "OnCreateBallLayerBtn", "OnDeleteBalls",
                             "OnChangeColorBtn", "OnSelectAllBtn", "OnSelectNoneBtn", "OnCreateOneBtn" };
        for (int i = 0; i < methods.Length; ++i)
        {
            Btn(methods[i], ui, editor, methods[i], -300, 450 - 60 * i);
        }

        // The prompt, input field and OK and Cancel buttons all sit under one panel.
        EditorInput input = Obj<EditorInput>("EditorInput", null);
        input.m_Panel = Obj("EditorInputPanel", ui);
        input.m_PromptText = Obj<Text>("Prompt", input.m_Panel.transform, 0, 100);
        input.m_InputField = Obj<InputField>("Input", input.m_Panel.transform, 0, 0);
        Btn("OkBtn", input.m_Panel.transform, input, "OnOkBtn", -100, -100);
        Btn("CancelBtn", input.m_Panel.transform, input, "OnCancelBtn", 100, -100);
    }

    //--------------------------------------------------------------------------------------------
    // prefabs (assets: children are parented before their components are added)
    //--------------------------------------------------------------------------------------------
    static void CreatePrefabs()
    {
        // The ball sits on the "Ball" layer at half scale with a trigger sphere collider; the
        // centre below has a solid collider and a Rigidbody.
        GameObject ball = Host.CreatePrefab("BallPrefabs/Ball", "Ball");
        ball.layer = LayerMask.NameToLayer("Ball");
        ball.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        ball.AddComponent<SpriteRenderer>().sprite = Sprite("Ball");
        ball.AddComponent<SphereCollider>().isTrigger = true;
        ball.AddComponent<Ball>();

        GameObject center = Host.CreatePrefab("BallPrefabs/BallCenter", "BallCenter");
        center.layer = LayerMask.NameToLayer("BallCenter");
        center.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        center.AddComponent<SpriteRenderer>().sprite = Sprite("BallCenter");
        center.AddComponent<SphereCollider>();
        center.AddComponent<Rigidbody>();
        center.AddComponent<BallCenter>();
        // Where one, two or three centre fish sit (FishMgr)
        Obj("FishPos_1", center.transform, 0, 0, -0.1f);
        Obj("FishPos_2_1", center.transform, -0.25f, 0, -0.1f).transform.localScale = Vector3.one * 0.7f;
        Obj("FishPos_2_2", center.transform, 0.25f, 0, -0.1f).transform.localScale = Vector3.one * 0.7f;
        Obj("FishPos_3_1", center.transform, -0.25f, -0.15f, -0.1f).transform.localScale = Vector3.one * 0.6f;
        Obj("FishPos_3_2", center.transform, 0.25f, -0.15f, -0.1f).transform.localScale = Vector3.one * 0.6f;
        Obj("FishPos_3_3", center.transform, 0, 0.25f, -0.1f).transform.localScale = Vector3.one * 0.6f;

        // Both backgrounds get the same three fish and two clouds; only the name differs.
        foreach (string bgName in new string[] { "Bg_1", "Bg_2" })
        {
            GameObject bg = Host.CreatePrefab("SceneBg/" + bgName, bgName);
            float[,] fishPos = { { -2f, 3f }, { 1.5f, -1f }, { -1f, -3.5f } };
            for (int i = 0; i < 3; ++i)
            {
                GameObject fish = Obj("Fish_" + (i + 1), bg.transform, fishPos[i, 0], fishPos[i, 1], 0.5f);
                fish.transform.localScale = Vector3.one * 0.6f;
                fish.AddComponent<SpriteRenderer>().sprite = Sprite("BgFish");
                fish.AddComponent<Fish>();
            }
            for (int i = 0; i < 2; ++i)
            {
                // Clouds sit at (-2, 5) and (2, 4.5) at z 0.8, behind the fish at z 0.5.
                GameObject cloud = Obj("Cloud_" + (i + 1), bg.transform, -2f + 4f * i, 5f - 0.5f * i, 0.8f);
                cloud.AddComponent<SpriteRenderer>().sprite = Sprite("Cloud");
                cloud.AddComponent<Cloud>();
            }
        }

        GameObject centerFish = Host.CreatePrefab("Prefabs/CenterFish", "CenterFish");
        GameObject swim = Obj("Swim", centerFish.transform);
        GameObject stay = Obj("Stay", centerFish.transform);
        swim.AddComponent<SpriteRenderer>().sprite = Sprite("CenterFish_Swim");
        stay.AddComponent<SpriteRenderer>().sprite = Sprite("CenterFish_Stay");
        // Swim starts inactive, so only the Stay sprite is active until the fish's code switches
        // them.
        swim.SetActive(false);
        CenterFish cf = centerFish.AddComponent<CenterFish>();
        // The animator is added to the prefab root and stored in the component's field.
        cf.m_Animatior = centerFish.AddComponent<Animator>();
        cf.m_ObjsForSwim = new GameObject[] { swim };
        cf.m_ObjsForStayInCenter = new GameObject[] { stay };
    }
}

// The boot scene's last object: once the managers have started, it opens the first real scene.
public class Boot : MonoBehaviour
{
    /// <summary>
    /// Set by Scenes.Open before the boot scene loads; "Menu" when nothing else is asked for.
    /// </summary>
    public static string sNextScene = "Menu";

    void Start()
    {
        // Straight into a level: the one the saved progress points at
        if (sNextScene == "Game")
        {
            GameLogic.LoadLevelData(GlobalData.sCurLevel);
        }
        // This load takes any scene name registered in RegisterAll.
        SceneManager.LoadScene(sNextScene);
    }
}
