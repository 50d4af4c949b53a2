// The host's part: scene "Game" built in code: the states Ready/Game/Result, shooter, walls, panels.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Registered as scene "Game" in RegisterAll. Objects are created in dependency order: a
    /// component must exist before a button is wired to it or a field points at it.
    /// </summary>
    static void BuildGame()
    {
        MainCamera();

        // The level's background (GS_Ready puts a copy of SceneBg/<mMapName> under it)
        GameObject bg = Obj("SceneBg", null, 0, 0, 5);
        // The renderer is handed to GS_Ready and the SceneBg component to GS_Game further down.
        SpriteRenderer bgSprite = bg.AddComponent<SpriteRenderer>();
        bgSprite.sprite = Sprite("SceneBg");
        SceneBg sceneBg = bg.AddComponent<SceneBg>();

        // In-game UI: the top panel (score bar, buttons) and the bottom one (item buttons)
        GameObject uiCanvas = Canvas("GameUI", null);
        Transform ui = uiCanvas.transform;
        // The top panel hangs 75 below an anchor on the canvas' top edge (Walls reads both numbers)
        GameObject up = Obj("GameUpPanel", Obj("TopAnchor", ui, 0, 640).transform, 0, -75);
        // up is a RectTransform because TopAnchor was made under the canvas's RectTransform and
        // Obj passes that on to children, so the cast on the next line holds.
        up.AddComponent<GameUpPanel>();
        ((RectTransform)up.transform).sizeDelta = new Vector2(720, 150);
        GameObject down = Obj("GameDownPanel", ui, 0, -570);

        ScoreBar scoreBar = Obj<ScoreBar>("ScoreBar", up.transform, 0, -20);
        // ScoreProgress is also under the RectTransform chain, so its size can be set through a
        // cast as well.
        scoreBar.m_ScoreProgress = Obj<Slider>("ScoreProgress", scoreBar.transform);
        ((RectTransform)scoreBar.m_ScoreProgress.transform).sizeDelta = new Vector2(400, 30);
        // Three stars, array indices 0 to 2, named Star_1 to Star_3 and placed under the progress
        // slider.
        scoreBar.m_StarList = new Image[3];
        for (int i = 0; i < 3; ++i)
        {
            scoreBar.m_StarList[i] = Obj<Image>("Star_" + (i + 1), scoreBar.m_ScoreProgress.transform);
        }
        scoreBar.m_ScorePassStarEffectPrefab = Resources.Load<GameObject>("Effects/ScorePassStar");

        // GameLogic's own component is added last, so that every state has had its Start (GS_Result's
        // hides the result UI) before the machine hides them all and enters "Ready"
        GameObject logic = Obj("GameLogic", null);
        // The Game state is created before the top buttons because they are wired to its methods
        // under keys such as "GS_Game.OnReturnBtn".
        GS_Game game = Obj<GS_Game>("Game", logic.transform);
        Btn("ReturnBtn", up.transform, game, "OnReturnBtn", -300, 20);
        Btn("ShopBtn", up.transform, game, "OnShopBtn", 240, 20);
        Btn("ShareBtn", up.transform, game, "OnShareBtn", 310, 20);
        // Spin is item 1 with lock id 0 at x -280; Laser is item 2 with lock id 3 at x 280.
        ItemButton("Spin", down.transform, 1, 0, -280);
        ItemButton("Laser", down.transform, 2, 3, 280);

        // Shooter: the queue at the bottom, the first ball is the one fired
        Shooter shooter = Obj<Shooter>("Shooter", null);
        // Five slots: slot 0 sits at x 0 with scale 0.5, and slot i sits at 0.3 + 0.45i with scale
        // 0.4, so slots 1 to 4 are at 0.75, 1.2, 1.65 and 2.1, all at y -5.
        shooter.m_ShootingQueue = new GameObject[5];
        for (int i = 0; i < 5; ++i)
        {
            GameObject q = Obj("QueueBall_" + i, shooter.transform, (i == 0) ? 0f : 0.3f + 0.45f * i, -5f);
            q.transform.localScale = (i == 0) ? new Vector3(0.5f, 0.5f, 1) : new Vector3(0.4f, 0.4f, 1);
            // The renderer starts with no sprite, so the "screen" command lists a slot in the
            // queue only after the game gives it one.
            q.AddComponent<SpriteRenderer>();
            shooter.m_ShootingQueue[i] = q;
        }
        // Fill creates children for any other public engine fields of the shooter left empty.
        Fill(shooter);

        FishMgr fishMgr = Obj<FishMgr>("FishMgr", null);
        fishMgr.m_FishPrefab = Resources.Load<GameObject>("Prefabs/CenterFish");
        Fill(fishMgr);

        Walls walls = Obj<Walls>("Walls", null);
        // Left and right walls sit at x ±3.6 and are scaled 0.2 by 14; top and bottom sit at y
        // ±6.4 and are scaled 8 by 0.2. A default unit BoxCollider takes its size from that scale.
        walls.m_LeftWall = Wall("LeftWall", walls.transform, -3.6f, 0, 0.2f, 14f);
        walls.m_RightWall = Wall("RightWall", walls.transform, 3.6f, 0, 0.2f, 14f);
        walls.m_TopWall = Wall("TopWall", walls.transform, 0, 6.4f, 8f, 0.2f);
        walls.m_BottomWall = Wall("BottomWall", walls.transform, 0, -6.4f, 8f, 0.2f);
        // Walls gets the top panel and its canvas, whose positions it reads according to the
        // comment on the top anchor.
        walls.m_UIUpPanel = up;
        walls.m_UIPanelCanvas = uiCanvas.GetComponent<Canvas>();

        // The Ready state is its own canvas under GameLogic, so the state machine can switch it on
        // and off as a unit.
        GS_Ready ready = Canvas("Ready", logic.transform).AddComponent<GS_Ready>();
        ready.m_SceneBg = bgSprite;
        ready.m_TotalStarText = Obj<Text>("TotalStar", ready.transform, 0, 100);
        ready.m_LevelNumber = Obj<Text>("LevelNumber", ready.transform, 0, 200);

        game.m_SceneBg = sceneBg;
        game.m_UpPanelUI = up;
        game.m_DownPanelUI = down;
        game.m_UseSpinTip = Tip("UseSpinTip", ui, "UseSpinTip", 0, -380);
        game.m_UseLaserTip = Tip("UseLaserTip", ui, "UseLaserTip", 0, -300);
        game.m_Walls = walls;

        // The shooter is passed in so the win screen can close it, and the bottom panel so the
        // result state can reach it.
        BuildResult(Canvas("Result", logic.transform), shooter.gameObject, down);
        logic.AddComponent<GameLogic>().mStartupStateName = "Ready";
    }

    /// <summary>
    /// Each wall sits on the "Wall" layer and gets a unit box collider that its scale stretches.
    /// </summary>
    static GameObject Wall(string name, Transform parent, float x, float y, float width, float height)
    {
        GameObject wall = Obj(name, parent, x, y);
        wall.layer = LayerMask.NameToLayer("Wall");
        wall.transform.localScale = new Vector3(width, height, 1);
        wall.AddComponent<BoxCollider>();
        wall.AddComponent<MeshRenderer>();
        return wall;
    }

    /// <summary>
    /// Wire turns the item's own object into the button, keyed "ItemBtn.OnItemClicked". Both item
    /// buttons share that key, so press needs the object name: "press ItemBtn.OnItemClicked Laser".
    /// </summary>
    static void ItemButton(string name, Transform parent, int itemId, ushort lockId, float x)
    {
        GameObject go = Obj(name, parent, x, 0);
        ItemBtn item = go.AddComponent<ItemBtn>();
        Wire(go, item, "OnItemClicked");
        item.m_ItemID = itemId;
        item.m_LockID = lockId;
        item.mCountText = Obj<Text>("Count", go.transform, 40, -40);
        item.m_CDText = Obj<Text>("CD", go.transform);
        // The tip's x is half of -x, pulling it toward the middle: 140 for Spin at -280, and -140
        // for Laser at 280.
        item.m_ItemTip = Tip("ItemTip", go.transform, "道具未解锁", -x * 0.5f, 120);
    }

    static void BuildResult(GameObject canvas, GameObject shooter, GameObject downPanel)
    {
        GS_Result result = canvas.AddComponent<GS_Result>();
        Transform t = canvas.transform;

        // win
        Transform win = Obj("WinUI", t).transform;
        result.m_WinUI = win.gameObject;
        result.m_Win_BlackBg = Obj<Image>("BlackBg", win);
        ((RectTransform)result.m_Win_BlackBg.transform).sizeDelta = new Vector2(720, 1280);
        // The tip text and its background image share the position (0, 150).
        result.m_Win_Tip = Label(Obj("Tip", win, 0, 150), "Level complete");
        result.m_Win_TipBg = Obj<Image>("TipBg", win, 0, 150);
        result.m_Win_LevelText = Obj<Text>("LevelText", win, 0, 450);
        result.m_Win_Stars = new GameObject[3];
        result.m_Win_Compliments = new GameObject[3];
        result.m_Win_ComplimentCount = new Text[3];
        for (int i = 0; i < 3; ++i)
        {
            // Stars sit at x -150, 0 and 150 on y 300. Compliments sit at x -200, 0 and 200 on y
            // 0, each with a count text 50 below it.
            result.m_Win_Stars[i] = Obj<Image>("Star_" + (i + 1), win, -150 + 150 * i, 300).gameObject;
            result.m_Win_Compliments[i] = Obj<Image>("Compliment_" + (i + 1), win, -200 + 200 * i, 0).gameObject;
            result.m_Win_ComplimentCount[i] = Obj<Text>("Count", result.m_Win_Compliments[i].transform, 0, -50);
        }
        // The win and lose screens each have a "ReturnBtn" keyed "GS_Result.OnReturnButton". press
        // reaches the one that is active, or the win one first if both are active.
        result.m_Win_ReturnBtn = Btn("ReturnBtn", win, result, "OnReturnButton", -200, -400);
        result.m_Win_ContinueBtn = Btn("ContinueBtn", win, result, "OnContinueButton", 0, -400);
        result.m_Win_RestartBtn = Btn("RestartBtn", win, result, "OnRestartButton", 200, -400);
        result.m_Win_GameCenterBtn = Btn("GameCenterBtn", win, result, "OnClickGameCenterBtn", 0, -520);
        result.m_Win_NextLevelLockedTip = Tip("NextLevelLockedTip", win, "NextLevelLockedTip", 0, -250);
        // The shooter is the only object listed for closing on a win.
        result.m_Win_NeedToCloseObjs = new GameObject[] { shooter };

        GameResultAwardItemPanel award = Obj<GameResultAwardItemPanel>("AwardPanel", t);
        award.m_AwardTitle = Label(Obj("AwardTitle", award.transform, 0, 300), "Award");
        award.m_UnlockTitle = Label(Obj("UnlockTitle", award.transform, 0, 300), "Unlocked");
        award.m_Glows = new GameObject[] { Obj<Image>("Glow_1", award.transform).gameObject, Obj<Image>("Glow_2", award.transform).gameObject };
        award.m_ReturnBtn = Btn("ReturnBtn", award.transform, award, "OnReturnBtn", 0, -400);
        // Fill adds children for the award panel's remaining empty public fields.
        Fill(award);
        result.m_AwardPanel = award;

        // lose
        Transform lose = Obj("LoseUI", t).transform;
        result.m_LoseUI = lose.gameObject;
        result.m_Lose_Tip1_HitBomb = Label(Obj("HitBombTip", lose, 0, 350), "Hit a bomb");
        result.m_Lose_Tip1_HitWall = Label(Obj("HitWallTip", lose, 0, 350), "Hit the wall");
        // The spin button, the shop item and the ad button all sit at (0, -100) under this one
        // container.
        Transform offer = Obj("UseItemTip", lose, 0, 0).transform;
        result.m_Lose_UseItemTip = Label(offer.gameObject, "Spin to continue?");
        result.m_Lose_UseSpinItemUI = Btn("UseSpinItem", offer, result, "OnUseSpinItemToContinue", 0, -100);
        // The spin count is a child of the spin button, 60 to its right.
        result.m_Lose_SpinCountText = Obj<Text>("SpinCount", result.m_Lose_UseSpinItemUI.transform, 60, 0);
        // ShopItem registers this button under "IAPItemButton.OnClick", a key shared with every
        // shop item.
        result.m_Lose_BuyItemUI = ShopItem("Spin5", offer, 0, -100).gameObject;
        result.m_Lose_AdSpinUI = Btn("AdSpin", offer, result, "OnAdContinueBtn", 0, -100);
        result.m_Lose_ReturnBtn = Btn("ReturnBtn", lose, result, "OnReturnButton", -150, -400);
        result.m_Lose_RestartBtn = Btn("RestartBtn", lose, result, "OnRestartButton", 150, -400);

        result.m_GameDownPanel = downPanel;
    }
}
