/*
 * Result state that runs either the win or the lose presentation when entered. On a win it clears
 * the list of unlocks, counts the win and refreshes lock states, so that LockStateChanged events
 * raised from then on are collected. It then runs ProcessWinUI. That coroutine waits for fish,
 * shows an ad on every second win, flies one fish per earned star to its star slot, fades in the
 * tip and compliments, then shows item panels one at a time, and finally the buttons. On a loss,
 * ProcessFailedUI slides the tips and buttons in and then offers a spin item, a purchase or an ad.
 * Button handlers load scenes behind a blackout. Event handlers are added in OnEnable and removed
 * in OnDisable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using StaticData.Data;
using StaticData;

public class GS_Result : LogicStateBase
{
    // Win UI
    public GameObject m_WinUI;
    public GameObject[] m_Win_Stars;
    public UnityEngine.UI.Image m_Win_BlackBg;
    public UnityEngine.UI.Image m_Win_TipBg;
    public GameObject m_Win_Tip;
    public UnityEngine.UI.Text m_Win_LevelText;
    public GameObject[] m_Win_Compliments;
    public UnityEngine.UI.Text[] m_Win_ComplimentCount;
    public GameObject m_Win_ReturnBtn;
    public GameObject m_Win_ContinueBtn;
    public GameObject m_Win_RestartBtn;
    public GameObject m_Win_GameCenterBtn;
    public UseItemTip m_Win_NextLevelLockedTip;
    public GameObject[] m_Win_NeedToCloseObjs;
    public GameResultAwardItemPanel m_AwardPanel;
    
    /// <summary>
    /// One destination transform per star slot, filled by ProcessWinUI from the positions of
    /// m_Win_Stars.
    /// </summary>
    private Transform[] m_WinStarFishDestTrans = new Transform[3];
    /// <summary>
    /// Collects LockData from LockStateChanged events; ProcessWinUI reads it later to show unlocked
    /// items.
    /// </summary>
    private List<LockData> mUnlockedThingsThisTime = new List<LockData>();

    // Lose UI
    public GameObject m_LoseUI;
    public GameObject m_Lose_Tip1_HitBomb;
    public GameObject m_Lose_Tip1_HitWall;
    public GameObject m_Lose_UseItemTip;
    public GameObject m_Lose_BuyItemUI;
    public GameObject m_Lose_UseSpinItemUI;
    public UnityEngine.UI.Text m_Lose_SpinCountText;
    public GameObject m_Lose_AdSpinUI;
    public GameObject m_Lose_ReturnBtn;
    public GameObject m_Lose_RestartBtn;

    // down panel
    public GameObject m_GameDownPanel;

	// Use this for initialization
	void Start () {
        m_LoseUI.SetActive(false);
        m_WinUI.SetActive(false);
	}

    void OnEnable()
    {
        // Registering here, before OnStateEnter refreshes lock states, lets this object receive
        // the unlock events raised during the refresh.
        EventMgr.AddEventHandler("LockStateChanged", OnLockStateChanged);
        EventMgr.AddEventHandler("IapSuccess", OnBuyItemSuccess);
        m_AwardPanel.gameObject.SetActive(false);

        m_Lose_BuyItemUI.SetActive(false);
        m_Lose_UseSpinItemUI.SetActive(false);
        m_Lose_AdSpinUI.SetActive(false);
    }

    void OnDisable()
    {
        EventMgr.RemoveEventHandler("LockStateChanged", OnLockStateChanged);
        EventMgr.RemoveEventHandler("IapSuccess", OnBuyItemSuccess);
        // Puts time back to normal speed when leaving, as the interstitial-ad callback also does.
        Time.timeScale = 1;
    }

    public override void OnStateEnter(string param)
    {
        GuideMgr.CloseGuide();

        if (GameLogic.mInstance.mGameResult == EGameResult.Win)
        {
            // Cleared before UpdateLockStates so that the list holds only what this win unlocked.
            mUnlockedThingsThisTime.Clear();
            // mWinCount is static, so it keeps counting across scene reloads; ProcessWinUI shows
            // an ad when the count is even.
            mWinCount++;
            UnlockMgr.UpdateLockStates();

            StartCoroutine(ProcessWinUI());

            UmengMgr.FinishLevel("Level_" + GlobalData.sCurLevel);
        }
        else
        {
            StartCoroutine(ProcessFailedUI(param));

            UmengMgr.FailedLevel("Level_" + GlobalData.sCurLevel);
        }


    }

    void ShowInterstitialAd()
    {
        AdManager.ShowInterstitial(() =>
        {
            Time.timeScale = 1f;
        });
    }

    public override void OnStateExit(string param)
    {
        
        m_LoseUI.SetActive(false);
        m_WinUI.SetActive(false);
    }

    public void ReloadGame()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
    }

    public void OnLockStateChanged(object param)
    {
        // The event payload is expected to be a LockData; the cast throws for any other type.
        LockData lockData = (LockData)param;
        mUnlockedThingsThisTime.Add(lockData);
    }

    IEnumerator  ProcessFailedUI(string reason)
    {
        ShowInterstitialAd();

        m_LoseUI.SetActive(true);

        // The reason is compared without case; any other reason leaves both tips as they were.
        if (reason.ToLower() == "hitwall")
        {
            m_Lose_Tip1_HitBomb.SetActive(false);
            m_Lose_Tip1_HitWall.SetActive(true);
            Vector3 toPos = m_Lose_Tip1_HitWall.transform.position;
            // Each tip starts 400 units above its place and tweens back down in 0.5 s.
            m_Lose_Tip1_HitWall.transform.position = toPos + new Vector3(0, 400, 0);
            iTween.MoveTo(m_Lose_Tip1_HitWall, toPos, 0.5f);
        }
        else if (reason.ToLower() == "hitbomb")
        {
            m_Lose_Tip1_HitBomb.SetActive(true);
            m_Lose_Tip1_HitWall.SetActive(false);
            Vector3 toPos = m_Lose_Tip1_HitBomb.transform.position;
            m_Lose_Tip1_HitBomb.transform.position = toPos + new Vector3(0, 400, 0);
            iTween.MoveTo(m_Lose_Tip1_HitBomb, toPos, 0.5f);
        }

        // Worked out once, before the one-second wait, and used for both the tip and the offer
        // below.
        bool canUseSpin = !ItemMgr.mInstance.IsItemUseCountCurLevelReachedLimitation(ItemId.Spin);


        // The tip slides in 450 units from above even when it is then hidden.
        Vector3 toPos1 = m_Lose_UseItemTip.transform.position;
        m_Lose_UseItemTip.transform.position = toPos1 + new Vector3(0, 450, 0);
        iTween.MoveTo(m_Lose_UseItemTip, toPos1, 0.7f);
        if (!canUseSpin)
        {
            m_Lose_UseItemTip.SetActive(false);
        }

        // The return and restart buttons slide up from 400 units below in 0.9 s.
        toPos1 = m_Lose_ReturnBtn.transform.position;
        m_Lose_ReturnBtn.transform.position = toPos1 + new Vector3(0, -400, 0);
        iTween.MoveTo(m_Lose_ReturnBtn, toPos1, 0.9f);

        toPos1 = m_Lose_RestartBtn.transform.position;
        m_Lose_RestartBtn.transform.position = toPos1 + new Vector3(0, -400, 0);
        iTween.MoveTo(m_Lose_RestartBtn, toPos1, 0.9f);

        m_Lose_UseSpinItemUI.SetActive(false);
        m_Lose_BuyItemUI.SetActive(false);
        
        // This wait lets the slide-ins mostly finish before the spin offer pops up.
        yield return new WaitForSeconds(1);

        if (canUseSpin)
        {
            // Owning a spin item offers it directly, otherwise a purchase is
            // offered when IAP is enabled, or an ad when it is not.
            int cnt = ItemMgr.mInstance.GetItemCnt(ItemId.Spin);
            if (cnt > 0)
            {
                m_Lose_UseSpinItemUI.SetActive(true);
                // The offer pops in by scaling from 0.9 to 1 over 0.2 s; the buy and ad panels
                // below do the same.
                m_Lose_UseSpinItemUI.transform.localScale = new Vector3(0.9f, 0.9f, 1);
                iTween.ScaleTo(m_Lose_UseSpinItemUI, Vector3.one, 0.2f);
                m_Lose_SpinCountText.text = cnt.ToString();
            }
            else
            {
                if (VersionInfo.IapEnabled)
                {
                    m_Lose_BuyItemUI.SetActive(true);
                    m_Lose_BuyItemUI.transform.localScale = new Vector3(0.9f, 0.9f, 1);
                    iTween.ScaleTo(m_Lose_BuyItemUI, Vector3.one, 0.2f);
                }
                else
                {
                    m_Lose_AdSpinUI.SetActive(true);
                    m_Lose_AdSpinUI.transform.localScale = new Vector3(0.9f, 0.9f, 1);
                    iTween.ScaleTo(m_Lose_AdSpinUI, Vector3.one, 0.2f);
                }
            }
        }
        else
        {
            m_Lose_UseItemTip.SetActive(false);
        }
        
        yield return null;
    }

    public void OnAdContinueBtn()
    {
        AdManager.ShowAwardedAd(() => { AdManager.mInstance.OnPlayAwardedAdSuccAddBonusItem(); }, null, false);
    }

    public void OnBuyItemSuccess(object param)
    {
        // Only the lose screen reacts to a purchase; on the win screen the event is ignored.
        if (m_LoseUI.activeInHierarchy)
        {
            // Lose
            int cnt = ItemMgr.mInstance.GetItemCnt(ItemId.Spin);
            // Re-reads the spin count so that a bought item switches the offer to "use spin" and
            // shows the new total.
            if (cnt > 0)
            {
                m_Lose_UseSpinItemUI.SetActive(true);
                m_Lose_BuyItemUI.SetActive(false);
                m_Lose_AdSpinUI.SetActive(false);
                m_Lose_SpinCountText.text = cnt.ToString();
            }
            else
            {
                m_Lose_UseSpinItemUI.SetActive(false);
                if (VersionInfo.IapEnabled)
                {
                    m_Lose_BuyItemUI.SetActive(true);
                }
                else
                {
                    m_Lose_AdSpinUI.SetActive(false);
                }
            }
        }
    }

    public void OnReturnButton()
    {
        ScreenSwitchBlackout.Show(1.5f, () =>
        {
            // Set before the Menu scene loads so that the menu opens on the level page.
            MenuMgr.sJumpToLevelPageAtStartup = true;
            UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        });  
    }

    public void OnRestartButton()
    {
        ScreenSwitchBlackout.Show(1.5f, () =>
        { 
            // Reloads the data of the current level before the Game scene is loaded again.
            GameLogic.LoadLevelData(GlobalData.sCurLevel);
            UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
        });
    }

    public void OnContinueButton()
    {
        ushort nextLevelID = (ushort)(GlobalData.sCurLevel + 1);
        // With no data for the next level, the else branch sends the player back to the menu.
        if (StaticData.StaticDataMgr.mInstance.mLevelDataMap.ContainsKey(nextLevelID))
        {
            int levelPassCondition = 0;
            // Next level is open only while nextLevelID is below the unlock level; with no lock
            // data that level is sCurPassedLevel + 2, so only levels up to the passed one plus one
            // can be played.
            LockData lockData = UnlockMgr.GetNextLevelLockData((ushort)GlobalData.sCurPassedLevel, 10000);
            if (lockData != null)
            {
                levelPassCondition = lockData.mLockParam1;
            }
            else
            {
                levelPassCondition = GlobalData.sCurPassedLevel + 2;
            }

            // For example, with lock data whose mLockParam1 is 12, next levels up to 11 load;
            // level 12 shows the locked tip instead.
            if (nextLevelID < levelPassCondition)
            {
                ScreenSwitchBlackout.Show(1.5f, () =>
                {
                    GlobalData.sCurLevel = nextLevelID;
                    GameLogic.LoadLevelData(GlobalData.sCurLevel);
                    UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
                });
                
            }
            else
            {
                // Shows the locked tip, then returns to the menu after 2 s through OnReturnButton,
                // called by name.
                m_Win_NextLevelLockedTip.Show();
                Invoke("OnReturnButton", 2.0f);
            }
        }
        else
        {
            OnReturnButton();
        }
    }

    public void OnUseSpinItemToContinue()
    {
        // Goes back to the Game state with "UseSpinToContinue" so that play resumes instead of
        // restarting.
        GameLogic.mInstance.ChangeState("Game", "UseSpinToContinue");
    }

    //--------------------------
    // private functions
    //--------------------------
    IEnumerator ProcessWinUI()
    {
        // A win effect at the world origin that removes itself after 1.5 s.
        GameObject winEff = EffectCreator.CreateEffect("Win");
        winEff.transform.position = Vector3.zero;
        GameObject.Destroy(winEff, 1.5f);
        
        // 先立即隐藏不需要的UI
        foreach (GameObject obj in m_Win_NeedToCloseObjs)
        {
            obj.SetActive(false);
        }

        // 统计是否有胜利动画正在执行，如果有则等待动画结束
        while (FishMgr.HasSwimmingFish())
        {
            yield return null;
        }

        // Since mWinCount has already been increased, ads appear on the 2nd, 4th and later wins.
        if (mWinCount % 2 == 0)
        {
            ShowInterstitialAd();
        }
        

        m_WinUI.SetActive(true);
        // The black backdrop starts fully transparent and fades in after the stars land.
        m_Win_BlackBg.color = new Color(0, 0, 0, 0);

        // 创建用于记录动画目的地的实例，得到位置
        int starIdx = 0;
        foreach (GameObject obj in m_Win_Stars)
        {
            // An empty object copies each star's position at 0.8 scale, so a fish has a target
            // while the star itself is hidden.
            GameObject fishDest = new GameObject();
            fishDest.name = "tmpStarPos" + starIdx.ToString();
            fishDest.transform.position = obj.transform.position;
            fishDest.transform.localScale = Vector3.one * 0.8f; ;
            fishDest.transform.parent = transform;
            m_WinStarFishDestTrans[starIdx] = fishDest.transform;
            starIdx++;

            // Stars stay hidden until their fish arrives and the arrival callback shows them.
            obj.SetActive(false);
        }

        m_Win_LevelText.text = GameLogic.sLevelID.ToString();

        Color tipBgColor = m_Win_TipBg.color;
        tipBgColor.a = 0;
        m_Win_TipBg.color = tipBgColor;

        
        Vector3 tipDestPos = m_Win_Tip.transform.position;
        // The tip is moved 3 units left and hidden; it later slides back to tipDestPos.
        m_Win_Tip.transform.position = tipDestPos + new Vector3(-3, 0, 0);
        m_Win_Tip.SetActive(false);

        for(int i = 0; i < m_Win_ComplimentCount.Length; i++)
        {
            // m_Win_ComplimentCount, m_Win_Compliments and mComplimentCount are indexed together,
            // so they must line up and be at least as long.
            m_Win_ComplimentCount[i].text = GameLogic.mInstance.mComplimentCount[i].ToString();
            m_Win_Compliments[i].SetActive(false);
        }

        m_Win_ReturnBtn.SetActive(false);
        m_Win_ContinueBtn.SetActive(false);
        m_Win_RestartBtn.SetActive(false);
        m_Win_GameCenterBtn.SetActive(false);

        // 使小鱼一个钱一个的飞到屏幕上相应的位置
        float[] fishDelay = new float[] { 0, 0.45f, 0.65f };
        // One fish flies per earned star, with starts staggered by fishDelay at 0, 0.45 and 0.65
        // s.
        for (int i = 0; i < GameLogic.mInstance.mCurStar; i++)
        {
            CenterFish fish = FishMgr.GetFish(i);
            int starIndex = i; // 传入这个是为了迭代器的正常运作,不能直接使用i

            float delay = fishDelay[i];
            FishMgr.CenterFishMoveToStar(i, m_WinStarFishDestTrans[i], delay, () =>
            {
                m_Win_Stars[starIndex].SetActive(true);
                m_Win_Stars[starIndex].transform.localScale = Vector3.one * 0.8f;
                iTween.ScaleTo(m_Win_Stars[starIndex], iTween.Hash("scale",
                    Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutElastic));
                // The fish is removed once it reaches its star; that star then pops from 0.8 to
                // full scale and glows.
                FishMgr.DeleteFish(fish);
                GameObject glow = EffectCreator.CreateEffect("StarGlow");
                glow.transform.position = m_Win_Stars[starIndex].transform.position + new Vector3(0, 0, -0.01f);
                GameObject.Destroy(glow, 2.0f);

                
                // Counting the visible stars picks the chime, so the second arrival plays
                // "StarDing2" whichever index it has.
                int activeStarCount = 0;
                foreach (GameObject obj in m_Win_Stars)
                {
                    if (obj.activeInHierarchy)
                        activeStarCount++;
                }
                SoundMgr.PlaySoundEffect("StarDing" + activeStarCount, 0.7f);


                GameObject glow2 = EffectCreator.CreateEffect("StarGlow2");
                glow2.transform.position = m_Win_Stars[starIndex].transform.position + new Vector3(0, 0, -0.01f);
            });
        }

        // 统计是否有胜利动画正在执行，如果有则等待动画结束
        while (FishMgr.HasSwimmingFish())
        {
            yield return null;
        }

        Color blackBgColor = m_Win_BlackBg.color;

        // 显示胜利UI
        while (blackBgColor.a < 0.85f)
        {
            blackBgColor.a += Time.deltaTime; 
            m_Win_BlackBg.color = blackBgColor;
            yield return null;
        }

        yield return new WaitForSeconds(0.2f);

        m_Win_Tip.SetActive(true);
        iTween.MoveTo(m_Win_Tip, iTween.Hash("position", tipDestPos,
            "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic));

        // The tip background rises from alpha 0 to 1 at 1.2 per second (about 0.83 s), then falls
        // to 0.8 at 0.5 per second (about 0.4 s).
        while (tipBgColor.a < 1.0f)
        {
            tipBgColor.a += 1.2f * Time.deltaTime;
            if (tipBgColor.a > 1.0f)
                tipBgColor.a = 1.0f;
            m_Win_TipBg.color = tipBgColor;
            yield return null;
        }

        while (tipBgColor.a > 0.8f)
        {
            tipBgColor.a -= 0.5f * Time.deltaTime;
            m_Win_TipBg.color = tipBgColor;
            yield return null;
        }

        // Each compliment pops from 0.8 back to its own scale with a sound, 0.1 s after the one
        // before.
        for (int i = 0; i < m_Win_ComplimentCount.Length; i++)
        {
            GameObject compliment = m_Win_Compliments[i];
            compliment.SetActive(true);
            Vector3 oldScale = compliment.transform.localScale;
            compliment.transform.localScale = Vector3.one * 0.8f;
            iTween.ScaleTo(compliment, iTween.Hash("scale", 
                oldScale, "time", 0.2f, "easetype", iTween.EaseType.easeOutElastic)); 

            SoundMgr.PlaySoundEffect("Si");
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.5f);

        //-------------------
        // 统计是否解锁了什么东西（如物品，新关卡等）来决定显示解锁提示 
        //-------------------
        foreach (LockData unlockData in mUnlockedThingsThisTime)
        {
            // Only item unlocks get a panel; other lock types in the list are skipped.
            if (unlockData.mLockType != GlobalDefine.ELockType.Item)
            {
                continue;
            }
           
            ushort itemID = (ushort)unlockData.mLockParam1;
            m_AwardPanel.gameObject.SetActive(true);
            m_AwardPanel.LoadUnlockItem(itemID);
            // The panel closes itself through its return button, so each unlock waits for the
            // player before the next one.
            while (m_AwardPanel.gameObject.activeInHierarchy)
            {
                yield return null;
            }
            // 两个提示之间有一个停顿
            yield return new WaitForSeconds(0.3f);
        }

        // 统计是不是达到下限获得了额外的物品奖赏
        if (GameLogic.mInstance.mAwardItemID > 0)
        {
            m_AwardPanel.gameObject.SetActive(true);
            m_AwardPanel.LoadAwardItem(GameLogic.mInstance.mAwardItemID);
            SoundMgr.PlaySoundEffect("GetItem");
            while (m_AwardPanel.gameObject.activeInHierarchy)
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.3f);
        }

        // Win UI所有内容显示完成后，才显示按钮
        m_Win_ReturnBtn.SetActive(true);
        Vector3 returnBtnDestPos = m_Win_ReturnBtn.transform.position;
        // Each button slides up from 2 units below in 0.7 s; the Game Center button just appears.
        m_Win_ReturnBtn.transform.position = returnBtnDestPos + new Vector3(0, -2, 0);
        iTween.MoveTo(m_Win_ReturnBtn, iTween.Hash("position", returnBtnDestPos,
            "time", 0.7f, "easetype", iTween.EaseType.easeOutBack));

        m_Win_ContinueBtn.SetActive(true);
        Vector3 continueBtnDestPos = m_Win_ContinueBtn.transform.position;
        m_Win_ContinueBtn.transform.position = continueBtnDestPos + new Vector3(0, -2, 0);
        iTween.MoveTo(m_Win_ContinueBtn, iTween.Hash("position", continueBtnDestPos,
            "time", 0.7f, "easetype", iTween.EaseType.easeOutBack));

        m_Win_RestartBtn.SetActive(true);
        Vector3 restartBtnDestPos = m_Win_RestartBtn.transform.position;
        m_Win_RestartBtn.transform.position = restartBtnDestPos + new Vector3(0, -2, 0);
        iTween.MoveTo(m_Win_RestartBtn, iTween.Hash("position", restartBtnDestPos,
            "time", 0.7f, "easetype", iTween.EaseType.easeOutBack));

        m_Win_GameCenterBtn.SetActive(true);
    }

    public void OnClickGameCenterBtn()
    {
        GameCenterMgr.ShowLeaderBoardUI();
    }

    /// <summary>
    /// Static, so the ad rhythm continues across scene loads for the whole session.
    /// </summary>
    static int mWinCount = 0;

}
