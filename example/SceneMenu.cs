// The host's part: scene "Menu" built in code: start screen, scrolling level map, voice-controlled wheel.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // Levels shipped in Assets/Resources (route 1 and the first level of route 2)
    public const int LevelCount = 11;

    /// <summary>
    /// Registered as scene "Menu". The Start and Level states share the SoundGame canvas, and their
    /// buttons are wired under keys such as "Menu_Start.OnStartBtn".
    /// </summary>
    static void BuildMenu()
    {
        MainCamera();

        // UI roots of the two states; MenuMgr hides both, each state shows its own
        Transform startUI = Canvas("StartUI", null).transform;
        Transform levelUI = Canvas("LevelUI", null).transform;
        GameObject soundCanvas = Canvas("SoundGameCanvas", null);

        MenuMgr menu = Obj<MenuMgr>("MenuMgr", null);
        menu.mStartupStateName = "Start";
        // The two roots are listed here so MenuMgr can hide both; each state also keeps its own
        // root in m_UIRoot.
        menu.m_SubStateUIs = new GameObject[] { startUI.gameObject, levelUI.gameObject };

        // state "Start"
        Menu_Start start = Obj<Menu_Start>("Start", menu.transform);
        start.m_UIRoot = startUI.gameObject;
        start.m_SoundGameCanvas = soundCanvas;
        // The background image is placed at (0, -300), where the start button is created next, and
        // gets the two sprites it switches between.
        MenuStartBtnBg startBg = Obj<Image>("StartBtnBg", startUI, 0, -300).gameObject.AddComponent<MenuStartBtnBg>();
        startBg.m_BgSpriteList = new Sprite[] { Sprite("StartBtnBg_1"), Sprite("StartBtnBg_2") };
        Btn("StartBtn", startUI, start, "OnStartBtn", 0, -300);

        // pop-out menu: the sub buttons fan out from the last one, which sits on the toggle
        GameMenuBtn gameMenu = Obj<GameMenuBtn>("GameMenuBtn", startUI, -280, -560);
        // The toggle is wired to its own ToggleSubmenu, as is the close button among the sub
        // buttons below.
        Wire(gameMenu.gameObject, gameMenu, "ToggleSubmenu");

        // state "Level"
        Menu_Level level = Obj<Menu_Level>("Level", menu.transform);
        level.m_UIRoot = levelUI.gameObject;
        level.m_SoundGameCanvas = soundCanvas;
        level.m_StarCountText = Obj<Text>("StarCount", levelUI, 250, 580);
        Btn("ReturnBtn", levelUI, level, "OnMenuReturnBtn", -300, 580);
        Btn("ShareBtn", levelUI, level, "OnMenuShareBtn", 300, -580);
        Btn("ShopBtn", levelUI, level, "OnMenuShopBtn", 180, -580);
        // The glow is a world-space sprite under the Level state, not under its UI canvas.
        level.m_CurLevelGlow = Obj("CurLevelGlow", level.transform);
        level.m_CurLevelGlow.AddComponent<SpriteRenderer>().sprite = Sprite("LevelGlow");

        // Built after the Level state because two of these call its methods. Buttons are stacked
        // 120 apart above the toggle. ShareBtn and ShopBtn repeat the keys and names of the Level
        // UI buttons, so press takes the first active one.
        gameMenu.m_SubMenuBtns = new GameObject[]
        {
            Btn("GameCenterBtn", gameMenu.transform, start, "OnClickGameCenterBtn", 0, 360),
            Btn("ShareBtn", gameMenu.transform, level, "OnMenuShareBtn", 0, 240),
            Btn("ShopBtn", gameMenu.transform, level, "OnMenuShopBtn", 0, 120),
            Btn("CloseBtn", gameMenu.transform, gameMenu, "ToggleSubmenu", 0, 0),
        };

        BuildLevelMap(level);
        BuildSoundGame(soundCanvas);
    }

    // The level map under the Level state: icons along a zigzag route, 1.6 units apart, so that the
    // eleven levels run past the top of the screen and the map scrolls
    static void BuildLevelMap(Menu_Level level)
    {
        LevelScroller scroller = Obj<LevelScroller>("LevelScroller", level.transform);
        GameObject iconRoot = Obj("LevelIconRoot", scroller.transform);
        GameObject bgRoot = Obj("LevelBgRoot", scroller.transform, 0, 0, 5);
        scroller.m_LevelIconRoot = iconRoot;
        scroller.m_LevelBgRoot = bgRoot;
        // The icon edges span from -6.4 up to -4 + 1.6 × 11 = 13.6, which is 1.6 above where the
        // last level sits.
        scroller.m_IconDownEdge = Obj("IconDownEdge", iconRoot.transform, 0, -6.4f).transform;
        scroller.m_IconUpEdge = Obj("IconUpEdge", iconRoot.transform, 0, -4f + 1.6f * LevelCount).transform;
        scroller.m_BgDownEdge = Obj("BgDownEdge", bgRoot.transform, 0, -6.4f).transform;
        scroller.m_BgUpEdge = Obj("BgUpEdge", bgRoot.transform, 0, 9.6f).transform;
        // Two background copies are stacked at y 0 and 12.8, one screen height apart, and the
        // background edges span -6.4 to 9.6.
        for (int i = 0; i < 2; ++i)
        {
            GameObject bg = Obj("MapBg_" + (i + 1), bgRoot.transform, 0, 12.8f * i);
            bg.AddComponent<SpriteRenderer>().sprite = Sprite("LevelMapBg");
        }

        // Icons cycle through x 0, 1.4, 0, -1.4 by (n-1) % 4, so level 5 is back at x 0.
        float[] zigzag = { 0f, 1.4f, 0f, -1.4f };
        Transform route = null;
        for (int n = 1; n <= LevelCount; ++n)
        {
            // idx is the 1-based place of level n within its route. Level n = LEVEL_PER_ROUTE + 1
            // gets idx 1 and starts route 2.
            int idx = (n - 1) % GlobalDefine.LEVEL_PER_ROUTE + 1;
            if (idx == 1)
            {
                int routeId = (n - 1) / GlobalDefine.LEVEL_PER_ROUTE + 1;
                // Route k is placed at y 16(k-1). Level 1 always has idx 1, so route is set before
                // any icon uses it.
                route = Obj("Route_" + routeId, iconRoot.transform, 0, 16f * (routeId - 1)).transform;
            }
            // Subtracting the route's own offset keeps level n at -4 + 1.6(n-1) within the icon
            // root, whatever route holds it. Level 11 is at 12 there; under a route placed at 16
            // that is a local -4.
            float y = -4f + 1.6f * (n - 1) - route.localPosition.y;
            // Names come from idx, so "Level_1" repeats in every route.
            GameObject go = Obj("Level_" + idx, route, zigzag[(n - 1) % 4], y);
            go.AddComponent<SpriteRenderer>().sprite = Sprite("normalLevelIcon");
            go.AddComponent<BoxCollider>();
            // A click on the icon's collider sends OnLevelIconClick to the Level state's object.
            SpriteButton button = go.AddComponent<SpriteButton>();
            button.m_Target = level.gameObject;
            button.m_Message = "OnLevelIconClick";
            LevelIcon icon = go.AddComponent<LevelIcon>();
            icon.starsSprites = new Sprite[] { Sprite("Stars_0"), Sprite("Stars_1"), Sprite("Stars_2"), Sprite("Stars_3") };
            // Fill creates the stars child, which the next line moves 0.6 below the icon and
            // slightly toward the camera.
            Fill(icon);
            icon.stars.transform.localPosition = new Vector3(0, -0.6f, -0.01f);

            // The star gate above the route's last level
            if (idx == GlobalDefine.LEVEL_PER_ROUTE)
            {
                // The line sits 0.8 above the route's last level, half the 1.6 spacing, midway to
                // the next level.
                LevelSplitLine line = Obj<LevelSplitLine>("LevelSplitLine", route, 0, y + 0.8f);
                line.gameObject.AddComponent<SpriteRenderer>().sprite = Sprite("SplitLine");
                // Fill creates the two tip objects, which then receive their text meshes.
                Fill(line);
                line.m_Tip_En.AddComponent<TextMesh>().text = "Stars needed";
                line.m_Tip_Cn.AddComponent<TextMesh>().text = "需要星星";
            }
        }
    }

    static void BuildSoundGame(GameObject canvas)
    {
        SoundGame game = canvas.AddComponent<SoundGame>();
        game.m_UIRoot = Obj("SoundGameUI", canvas.transform, 0, 250);
        Transform root = game.m_UIRoot.transform;
        game.m_RotationTarget = Obj<Image>("Wheel", root).gameObject;
        // Item ids 1 and 2 pair by index with the Spin and Laser icons, matching ItemMgr's ids in
        // the Start scene.
        game.m_ProductionItemIDs = new ushort[] { 1, 2 };
        game.m_ProtuctionItemIcons = new Sprite[] { Sprite("Item_Spin"), Sprite("Item_Laser") };
        // With root given, the children for the remaining empty fields go under the wheel's UI
        // root rather than the canvas.
        Fill(game, root);
        // The tap area is added after Fill, covering the root's centre.
        Btn("SoundGameRect", root, game, "OnClickSoundGameRect", 0, 0);
    }
}
