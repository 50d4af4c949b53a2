/*
 * Runs one level of the ball-shooting game while this state is active. It loads the level map,
 * turns a press, drag and release into a shot from the Shooter, and settles where the flying ball
 * ends up through the IFlyBallEventDelegate callbacks. A ball that lands fills the empty map slot
 * at its position, and same-colour groups of three or more are removed by a coroutine along with
 * balls left unlinked. A miss either advances the shooter queue or, once the queue is empty,
 * launches punishment balls inward from the walls and refills it. mFlyBall, mPunishBalls and
 * mAnimating are shared gates: aiming is read only when no shot or punishment ball is flying and
 * no spin animation runs. Win and loss each set the shared game result once, then switch to the
 * result state after a short delay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

//游戏对局逻辑
public class GS_Game : LogicStateBase, IFlyBallEventDelegate {

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the static CreateABallObj reads the map through it,
    /// so it may only be called while this component exists.
    /// </summary>
    public static GS_Game mInstance = null;

    //变量区begin
    public SceneBg m_SceneBg = null;
    public GameObject m_UpPanelUI = null;
    public GameObject m_DownPanelUI = null;
    public UseItemTip m_UseSpinTip = null;
    public UseItemTip m_UseLaserTip = null;

    /// <summary>
    /// Built by LoadMap; while it is still null, UpdateShootingInput does nothing.
    /// </summary>
    private GameMap mMap = null;
    /// <summary>
    /// The single player shot in flight; while non-null no new shot can start, and whichever
    /// callback or off-screen check ends the shot destroys it and sets it back to null.
    /// </summary>
    private FlyBall mFlyBall = null;
    /// <summary>
    /// Set only by OnGameLose, cleared by UseSpinToContinue, and handed to the result state by
    /// ChangeToResultState.
    /// </summary>
    private string mGameLoseReason = string.Empty;
    /// <summary>
    /// Punishment balls still flying; while the list is non-empty aiming is blocked and
    /// AddPunishBallsAndFillShooter spawns no more.
    /// </summary>
    private List<PunishBall> mPunishBalls = new List<PunishBall>();
    public Walls    m_Walls = null;
    /// <summary>
    /// True for the whole spin-item animation; it blocks aiming and makes OnBallHitWall ignore wall
    /// contacts.
    /// </summary>
    private bool mAnimating = false;
    /// <summary>
    /// Counts hits to choose among seven hit sounds; reset to 0 after a combo so each combo starts
    /// again at the first sound.
    /// </summary>
    private int mHitBallSfxIndex = 0;
    /// <summary>
    /// True from a press that started aiming until its release or until the pointer moves over UI.
    /// </summary>
    private bool mIsMouseDown = false;
    //变量区end

    // Unity Hooks
    private void Awake() {
        mInstance = this;
    }

    private void OnDestroy() {
        mInstance = null;
    }

    //update
    private void Update() {
        // Input is read first, so a shot fired this frame is already in mFlyBall when the
        // stray-ball check below runs.
        UpdateShootingInput();

        if (mFlyBall != null) {
            m_SceneBg.SetFlyBallPos(mFlyBall.transform.position);
            // Only after 5 seconds of flight is a ball tested for having left the play area: more
            // than 5 units beyond any wall. It is then discarded as a miss, and unlike the hit
            // callbacks this path does not call OnNewTurn.
            if (mFlyBall.mFlyTime > 5.0f) {
                var localPos = mFlyBall.transform.position;
                if (localPos.y > m_Walls.m_TopWall.transform.position.y + 5.0f
                   || localPos.y < m_Walls.m_BottomWall.transform.position.y - 5.0f
                   || localPos.x > m_Walls.m_RightWall.transform.position.x + 5.0f
                   || localPos.x < m_Walls.m_LeftWall.transform.position.x - 5.0f) {
                    Destroy(mFlyBall.gameObject);
                    mFlyBall = null;
                    if (Shooter.QueueCount == 0) AddPunishBallsAndFillShooter();
                    else Shooter.PushQueue(0);
                }
            }
        }
    }

    /// <summary>
    /// The "UseSpinToContinue" parameter resumes the existing map after a loss; any other value
    /// builds a new map for GameLogic.sLevelID.
    /// </summary>
    public override void OnStateEnter(string param) {
        if (param == "UseSpinToContinue")
            UseSpinToContinue();
        else {
            LoadMap();

            if(GameLogic.sLevelID == 1)
                 GuideMgr.ShowGuide("引导-发射球提示");
        }
    }

    /// <summary>
    /// Handlers are added here and removed in OnDisable, so map events reach this object only while
    /// the state is active.
    /// </summary>
    private void OnEnable() {
        EventMgr.AddEventHandler("BallHitWall", OnBallHitWall);
        EventMgr.AddEventHandler("AddStar", OnAddStar);
        EventMgr.AddEventHandler("BallWillCollide", OnBallWillCollideEvent);

        m_UpPanelUI.SetActive(true);
        m_DownPanelUI.SetActive(true);

        AdManager.ShowBanner();
    }

    public override void OnStateExit(string param) {
    }

    private void OnDisable() {
        EventMgr.RemoveEventHandler("BallHitWall", OnBallHitWall);
        EventMgr.RemoveEventHandler("AddStar", OnAddStar);
        EventMgr.RemoveEventHandler("BallWillCollide", OnBallWillCollideEvent);

        // Null checks are needed because OnDisable also runs during teardown, when the referenced
        // panels may already have been destroyed.
        if (m_UpPanelUI != null)
            m_UpPanelUI.SetActive(false);
        if (m_DownPanelUI != null)
            m_DownPanelUI.SetActive(false);

         AdManager.CloseBanner();
    }

    /// <summary>
    /// The map file name is just the level number, e.g. level 7 loads "7".
    /// </summary>
    private void LoadMap() {
        string filename = GameLogic.sLevelID.ToString();
        var go = new GameObject("GameMap");
        go.transform.position = Vector3.zero;
        mMap = go.AddComponent<GameMap>();
        mMap.LoadMap(filename);

        // The comboable ball count at load time becomes both the game's ball goal and the score
        // bar maximum.
        GameLogic.SetMapBallCount(mMap.GetComboableBallCount());
        ScoreBar.SetMaxBallCount(mMap.GetComboableBallCount());

        Shooter.SetGameMap(mMap);

        FishMgr.OnMapLoaded(mMap.GetCenter());
        // The push of 3 to 5 units along x is applied at world point (0,1,0), not at the centre's
        // own position, so when that point is off the centre's axis it also gives a torque and the
        // map starts turning.
        mMap.GetCenter().GetComponent<Rigidbody>().AddForceAtPosition(new Vector3(UnityEngine.Random.Range(3.0f, 5.0f), 0, 0), Vector3.up);

        //show uselaserTip
        if(ItemMgr.mInstance.GetItemCnt(ItemId.Laser) > 0 && GameLogic.sLevelID > 2)
        {
            // The laser tip appears after 1 second, only from level 3 on and only if the player
            // owns at least one laser.
            Invoke("ShowUseLaserTip", 1.0f);
        }
    }

    private void ShowUseLaserTip()
    {
        m_UseLaserTip.Show();
    }

    /// <summary>
    /// Drag aims with a visible line and release fires toward the release point; nothing is read
    /// while a shot or punishment ball is flying, a spin runs or no map is loaded.
    /// </summary>
    private void UpdateShootingInput() {

        if (mMap == null) return;
        if (mFlyBall != null) return;
        if (mPunishBalls.Count > 0) return;
        if (mAnimating) return;

        // Over UI only a new press is ignored; an aim in progress is ended by the branches below.
        if (!mIsMouseDown && EventSystem.current.IsPointerOverGameObject()) {
            return;
        }

        // On mobile only touch 0 is used, and the began, ended and moved checks run one after
        // another on the same frame's touch.
        if (UnityEngine.Application.isMobilePlatform) {
            if (Input.touchCount > 0) {
                //handle touch began
                if (Input.GetTouch(0).phase == TouchPhase.Began && !mIsMouseDown) {
                    if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
                        mIsMouseDown = true;
                        Shooter.ShowShootingLine(true);
                        Shooter.UpdateShootingLine(Input.GetTouch(0).position);
                    }
                }
            }

            if (Input.touchCount > 0) {
                //handle touch ended
                if (Input.GetTouch(0).phase == TouchPhase.Ended && mIsMouseDown) {
                    mIsMouseDown = false;
                    Shooter.ShowShootingLine(false);
                    if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
                        // The release point is converted to world space, and z is zeroed so the
                        // target lies on the play plane.
                        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        mousePos.z = 0;
                        // Checked again so a second release in the same frame cannot replace a
                        // shot already in flight.
                        if (mFlyBall == null)
                            mFlyBall = Shooter.ShootABall(mousePos, this);
                    }
                }
            }
            if (Input.touchCount > 0) {
                //handle touch moved
                if (Input.GetTouch(0).phase == TouchPhase.Moved && mIsMouseDown) {
                    if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
                        Shooter.UpdateShootingLine(Input.GetTouch(0).position);
                    }
                    else {
                        mIsMouseDown = false;
                        Shooter.ShowShootingLine(false);
                    }
                }
            }
        }
        else {
            // Desktop path: left button down starts aiming unless the cursor is over UI.
            if (Input.GetMouseButtonDown(0)) {
                if (!mIsMouseDown && !EventSystem.current.IsPointerOverGameObject()) {
                    mIsMouseDown = true;
                    Shooter.ShowShootingLine(true);
                    Shooter.UpdateShootingLine(Input.mousePosition);
                }
            }
            if (Input.GetMouseButtonUp(0)) {
                if (mIsMouseDown) {
                    mIsMouseDown = false;
                    Shooter.ShowShootingLine(false);
                    if (!EventSystem.current.IsPointerOverGameObject()) {
                        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        mousePos.z = 0;
                        if (mFlyBall == null)
                            mFlyBall = Shooter.ShootABall(mousePos, this);
                    }
                }
            }
            // While held, the aim line follows the cursor every frame; moving onto UI cancels the
            // aim without firing.
            if (mIsMouseDown) {
                if (!EventSystem.current.IsPointerOverGameObject()) {
                    Shooter.UpdateShootingLine(Input.mousePosition);
                }
                else {
                    mIsMouseDown = false;
                    Shooter.ShowShootingLine(false);
                }
            }
        }
    }

    /// <summary>
    /// Loads the ball prefab on each call and copies the map centre's scale, so new balls match the
    /// current map size. EColorType.None picks a random colour from Yellow up to but not including
    /// Max, because Random.Range with ints excludes the upper bound.
    /// </summary>
    public static Ball CreateABallObj(EBallType ballType, EColorType colortype, Vector3 pos, string ballname = "newball") {
        var goTemplate = Resources.Load("BallPrefabs/Ball");
        var go = (GameObject)Instantiate(goTemplate);
        go.name = ballname;
        go.transform.position = pos;
        go.transform.localScale = mInstance.mMap.GetCenter().transform.localScale;
        if (colortype == EColorType.None) {
            colortype = (EColorType)UnityEngine.Random.Range((int)EColorType.Yellow, (int)EColorType.Max);
        }
        Ball ball = go.GetComponent<Ball>();
        ball.SetBallType(ballType, colortype);
        return ball;
    }

    //IFlyBallEventDelegate
    public void OnFlyBallHitBall(GameObject hitBall, Vector3 hitDir) {

        // Guards against hit reports that arrive after the shot has already been ended.
        if (mFlyBall == null) {
            return;
        }
        Ball hitBallComp = hitBall.GetComponent<Ball>();
        // Hitting a bomb plays its effect and loses the game at once, skipping slot filling, spin
        // and combo.
        if (hitBallComp.mBallType == EBallType.Bomb) {
            var hitEffect = EffectCreator.CreateEffect("HitBomb");
            EffectCreator.ScaleEffectAccordingToScreenRatio(hitEffect);
            hitEffect.transform.position = hitBall.transform.position + new Vector3(0, 0, -0.01f);
            Destroy(hitEffect, 1f);

            OnGameLose("HitBomb");
            return;
        }

        Ball hitBackBall = null;
        // Slot IDs have the form "layer_phase_index", e.g. "2_5_3" gives layer 2, phase 5, index
        // 3. A new Color ball of the shot's colour is created only when the position maps to a
        // slot that is currently empty.
        string centerBallID = mMap.GetBallIDByPosition(mFlyBall.transform.position);
        if (centerBallID != string.Empty && mMap.GetBall(centerBallID) == null) {
            string[] splits = centerBallID.Split("_".ToCharArray());
            int layerNum = int.Parse(splits[0]);
            int phaseIndex = int.Parse(splits[1]);
            int ballIndex = int.Parse(splits[2]);
            var ballColor = mFlyBall.mBall.mColorType;
            hitBackBall = mMap.CreateANewBall(EBallType.Color, ballColor, layerNum, phaseIndex, ballIndex);
        }
        else {
            Debug.Log("Hit ball:" + hitBall.name);
        }

        if (hitBackBall != null) { //反作用力
            // The fly ball is parented to the centre so both positions are in the centre's local
            // space; their difference is the direction from the landing point to the new ball that
            // the shake follows.
            mFlyBall.transform.parent = mMap.GetCenter().transform;
            Vector3 centerBallLocalPos = mFlyBall.transform.localPosition;
            Vector3 shakeDirInLocalSpace = hitBackBall.transform.localPosition - centerBallLocalPos ;
            StartCoroutine(ShakeBall(hitBackBall, shakeDirInLocalSpace));
        }

        //rotate center ball
        int ballCount = mMap.GetBallCount();
        // The unit hit direction is scaled by 0.5 and boosted once fewer than half the initial
        // balls remain: with 40 initial and 10 left the ratio is 0.25, 0.5/0.25 = 2, so the push
        // doubles; with 30 left 0.5/0.75 ≈ 0.67 and Max keeps 1.
        var centerRigidBody = mMap.GetCenter().GetComponent<Rigidbody>();
        var forceDir = hitDir.normalized * 0.5f;
        forceDir *= Math.Max(1.0f, 0.5f / ((float)ballCount / (float)GameLogic.mInstance.mInitialBallCount));
        // With a collision alert active the push drops to 70%, and mass follows the remaining-ball
        // ratio with a floor of 0.1, so a thinner map is lighter and turns more easily.
        if (mMap.HasCollisionAlert()) forceDir *= 0.7f;
        centerRigidBody.mass = Mathf.Max(0.1f, (float)ballCount / (float)GameLogic.mInstance.mInitialBallCount);
        centerRigidBody.AddForceAtPosition(forceDir * GameLogic.sLevelData.mRotateSpeedRatio, hitBall.transform.position);
        // The index is raised before use, so names run BallHit1 to BallHit7 and then wrap back to
        // 0.
        mHitBallSfxIndex++;
        string sfx = "BallHit" + mHitBallSfxIndex;
        if (mHitBallSfxIndex == 7) mHitBallSfxIndex = 0;
        SoundMgr.PlaySoundEffect(sfx);

        // An icy bomb freezes each neighbouring Color ball, then turns into a plain Color ball of
        // its own colour.
        if (hitBallComp.IsIcyBomb) {
            var nearbyBallIDs = mMap.GetNeighbourBalls(hitBallComp.mLayer, hitBallComp.mPhase, hitBallComp.mIndex, false);
            foreach (var ballID in nearbyBallIDs) {
                var targetBall = mMap.GetBall(ballID);
                if (targetBall != null && targetBall.mBallType == EBallType.Color) {
                    targetBall.IsIce = true;
                }
            }
            var iceEffect = EffectCreator.CreateEffect("IcyBombExplode");
            EffectCreator.ScaleEffectAccordingToScreenRatio(iceEffect);
            iceEffect.transform.position = hitBallComp.gameObject.transform.position + new Vector3(0, 0, -0.01f);
            Destroy(iceEffect, 1f);

            hitBallComp.SetBallType(EBallType.Color, hitBallComp.mColorType);

            SoundMgr.PlaySoundEffect("IcyBomb");
        }

        //cal combo balls
        var comboBalls = new List<Ball>();
        var icyBalls = new List<Ball>();
        // The search starts from the slot the shot landed in; if GetBall finds nothing for that
        // ID, both lists stay empty.
        CalculateComboBalls(centerBallID, comboBalls, icyBalls);

        // The count includes the landed ball, because the search adds it back when revisiting it
        // from a neighbour; the landed ball plus two same-colour neighbours makes 3.
        if (comboBalls.Count >= 3) {
            // OnNewTurn waits until the coroutine has removed the group, but the queue advances
            // right away.
            StartCoroutine(ComboBalls(comboBalls, icyBalls, () => {
                OnNewTurn();
            }));
            Shooter.PushQueue(1); //combo then refill queue
            mHitBallSfxIndex = 0;
        }
        else {
            // With no combo the shot counts as a miss: the queue advances, or punishment balls
            // launch once it is empty.
            if (Shooter.QueueCount == 0) AddPunishBallsAndFillShooter();
            else Shooter.PushQueue(0);

            var noComboEffect = EffectCreator.CreateEffect("HitBallNoCombo");
            EffectCreator.ScaleEffectAccordingToScreenRatio(noComboEffect);
            noComboEffect.transform.position = mFlyBall.transform.position;
            Destroy(noComboEffect, 1.0f);
            OnNewTurn();
        }

        if (hitBallComp.IsIce) { //打破冰必须放在合并球后，要不然冰落到屏幕底部会影响deletedEmptyColumnBalls
            hitBallComp.IsIce = false;
            var iceEffect = EffectCreator.CreateEffect("IceBreak");
            EffectCreator.ScaleEffectAccordingToScreenRatio(iceEffect);
            iceEffect.transform.position = hitBall.transform.position + new Vector3(0, 0, -0.01f);
            Destroy(iceEffect, 2f);
            SoundMgr.PlaySoundEffect("IceBreak");
        }

        //clear
        Destroy(mFlyBall.gameObject);
        mFlyBall = null;
    }

    /// <summary>
    /// Wall names are matched as lowercase substrings. A bottom-wall hit or a 10th bounce ends the
    /// shot as a miss; top flips vertical velocity and the sides flip horizontal velocity.
    /// </summary>
    public void OnFlyballHitWall(GameObject hitWall, int count) {
        if (hitWall.name.ToLower().Contains("bottom") || count >= 10) {
            Destroy(mFlyBall.gameObject);
            mFlyBall = null;
            if (Shooter.QueueCount == 0) AddPunishBallsAndFillShooter();
            else Shooter.PushQueue(0);
            OnNewTurn();
        }
        else if (hitWall.name.ToLower().Contains("top")) {
            mFlyBall.mVelocity.y = -mFlyBall.mVelocity.y;
        }
        else if (hitWall.name.ToLower().Contains("left") || hitWall.name.ToLower().Contains("right")) {
            mFlyBall.mVelocity.x = -mFlyBall.mVelocity.x;
        }
    }

    public void OnFlyballHitCenter(GameObject center, Vector3 flyDir) {
        // Hitting the centre wins as soon as at least one star is earned; otherwise the shot fills
        // its slot without a shake or combo check and counts as a miss.
        if (GameLogic.mInstance.mCurStar > 0) {
            Destroy(mFlyBall.gameObject);
            mFlyBall = null;
            SoundMgr.PlaySoundEffect("CenterBreak");

            OnGameWin();
            return;
        }

        Ball hitBackBall = null;
        string centerBallID = mMap.GetBallIDByPosition(mFlyBall.transform.position);
        if (centerBallID != string.Empty && mMap.GetBall(centerBallID) == null) {
            string[] splits = centerBallID.Split("_".ToCharArray());
            int layerNum = int.Parse(splits[0]);
            int phaseIndex = int.Parse(splits[1]);
            int ballIndex = int.Parse(splits[2]);
            var ballColor = mFlyBall.mBall.mColorType;
            hitBackBall = mMap.CreateANewBall(EBallType.Color, ballColor, layerNum, phaseIndex, ballIndex);
        }
        Destroy(mFlyBall.gameObject);
        mFlyBall = null;
        if (Shooter.QueueCount == 0) AddPunishBallsAndFillShooter();
        else Shooter.PushQueue(0);

        OnNewTurn();
    }

    /// <summary>
    /// 清算球
    /// </summary>
    private void CalculateComboBalls(string centerBall, List<Ball> comboBalls, List<Ball> icyBalls) {
        if (mMap == null) {
            return;
        }
        Ball centerBallComp = mMap.GetBall(centerBall);
        if (centerBallComp == null) {
            return;
        }
        var neighbourBallIDs = mMap.GetNeighbourBalls(centerBall, false);

        foreach (var ballID in neighbourBallIDs) {
            Ball neighbourBall = mMap.GetBall(ballID);
            if (neighbourBall == null) continue;
            if (neighbourBall.mBallType == EBallType.Stone) continue;
            if (neighbourBall.mBallType == EBallType.Bomb) continue;
            if(neighbourBall.mBallType == EBallType.IcyBomb) continue;
            if (neighbourBall.mBallType == EBallType.Ice) {
                icyBalls.Add(neighbourBall);
                continue;
            }

            if (neighbourBall.mColorType != centerBallComp.mColorType) continue;

            if (!comboBalls.Contains(neighbourBall)) {
                comboBalls.Add(neighbourBall);
                CalculateComboBalls(GameMap.BallID(neighbourBall.mLayer, neighbourBall.mPhase, neighbourBall.mIndex), comboBalls, icyBalls);
            }
        }
    }

    /// <summary>
    /// After a 0.1 s pause the balls are deleted one per 0.03 s, so five balls take about 0.15 s
    /// more; then ice breaks, unlinked balls fall away, and stars, score bar, fish count and queue
    /// colours are refreshed.
    /// </summary>
    private IEnumerator ComboBalls(List<Ball> comboBalls, List<Ball> icyBalls, Action actionWhenFinish) {
        yield return new WaitForSeconds(0.1f);
        SoundMgr.PlaySoundEffect("Combo", 0.1f);

        foreach (var ball in comboBalls) {
            var newEffect = EffectCreator.CreateEffect("Combo");
            EffectCreator.ScaleEffectAccordingToScreenRatio(newEffect);
            newEffect.transform.position = ball.transform.position + new Vector3(0, 0, -0.01f);
            Destroy(newEffect, 1f);
            mMap.DeleteBall(ball);
            yield return new WaitForSeconds(0.03f);
        }
        foreach (var iceBall in icyBalls) {
            iceBall.IsIce = false;
            var iceEffect = EffectCreator.CreateEffect("IceBreak");
            EffectCreator.ScaleEffectAccordingToScreenRatio(iceEffect);
            iceEffect.transform.position = iceBall.transform.position + new Vector3(0, 0, -0.01f);
            Destroy(iceEffect, 2f);
        }

        if (icyBalls.Count > 0) {
            SoundMgr.PlaySoundEffect("IceBreak");
        }

        // Removing the group can cut other balls off from the centre; those are deleted too and
        // counted toward the compliment.
        var orphanBalls = mMap.GetUnlinkedBalls();
        foreach (var ball in orphanBalls) {
            mMap.DeleteBall(ball);
        }

        GameLogic.mInstance.UpdateStars(mMap.GetComboableBallCount());
        ScoreBar.SetBallCount(mMap.GetComboableBallCount());
        FishMgr.SetFishCount(GameLogic.mInstance.mCurStar);
        Shooter.UpdateQueueColors();

        //达到设定的要求就显示称赞动画

        int totalBalls = orphanBalls.Count + comboBalls.Count;

        string effectName = string.Empty;
        string sfxName = string.Empty;
        if (totalBalls > 6 && totalBalls < 12) {
            effectName = "Compliment_1";
            GameLogic.mInstance.mComplimentCount[0]++;
            sfxName = "Compliment1";
        }
        else if (totalBalls >= 12 && totalBalls < 20) {
            effectName = "Compliment_2";
            GameLogic.mInstance.mComplimentCount[1]++;
            sfxName = "Compliment2";
        }
        else if(totalBalls >= 20) {
            effectName = "Compliment_3";
            GameLogic.mInstance.mComplimentCount[2]++;
            sfxName = "Compliment3";
        }

        if (effectName != string.Empty) {
            SoundMgr.PlaySoundEffect(sfxName);

            var eff = EffectCreator.CreateEffect(effectName);
            // The compliment pops from 0.2 scale to its own size, pauses, then rises, first slowly
            // and then linearly.
            eff.transform.position = mMap.GetCenter().transform.position + new Vector3(0, 1f, -1f);
            Vector3 oldScale = eff.transform.localScale;
            eff.transform.localScale = Vector3.one * 0.2f;
            iTween.ScaleTo(eff, iTween.Hash(
                    "scale", oldScale,
                    "time", 0.3f,
                    "easetype", iTween.EaseType.easeOutElastic
            ));

            yield return new WaitForSeconds(0.5f);
            //松开以后停顿一下
            iTween.MoveBy(eff, iTween.Hash(
              "amount", new Vector3(0f, 1f, 0f),
              "time", 0.4f,
              "easetype", iTween.EaseType.easeInBack
          ));
            //之后上升的效果加速
            yield return new WaitForSeconds(0.3f);
            iTween.MoveBy(eff, iTween.Hash(
                "amount", new Vector3(0f, 4.5f, 0f),
                "time", 0.8f,
                "easetype", iTween.EaseType.linear
            ));

            Destroy(eff, 1.0f);
        }

        // The callback runs only after the compliment waits, about 0.8 s more when one is shown.
        actionWhenFinish();
        yield return null;
    }

    /// <summary>
    /// Spawns up to mAddBallCount balls. Each takes a colour from those still on the map, casts a
    /// ray from the centre at a random whole-degree angle to the Wall layer, spawns at 90% of that
    /// distance and flies back inward. The queue is refilled even when no colours remain and
    /// nothing spawns.
    /// </summary>
    private void AddPunishBallsAndFillShooter() {
        if (mPunishBalls.Count > 0) return;

        int ballCnt = GameLogic.sLevelData.mAddBallCount;

        List<EColorType> colorList = mMap.GetBallsColorList();
        if (colorList.Count > 0) {
            // The i++ < 100 check caps the attempts, so rays that never hit a wall cannot loop
            // forever.
            for (int i = 0; mPunishBalls.Count < ballCnt && i++ < 100;) {
                var ballColor = colorList[UnityEngine.Random.Range(0, colorList.Count)];

                Vector3 dir = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360)) * Vector3.up;
                Ray ray = new Ray(mMap.GetCenter().transform.position, dir);
                RaycastHit hitInfo;
                if (Physics.Raycast(ray, out hitInfo, 1000, LayerMask.GetMask("Wall"))) {
                    Vector3 pos = ray.origin + ray.direction.normalized * hitInfo.distance * 0.9f;
                    Vector3 flyDir = -ray.direction.normalized;

                    var ball = CreateABallObj(EBallType.Color, ballColor, pos, "PunishBall");
                    // Placing it on the FlyBall layer and flagging it as a fly ball gives it the
                    // same collisions as a player shot.
                    ball.gameObject.layer = LayerMask.NameToLayer("FlyBall");
                    ball.mIsFlyBall = true;
                    PunishBall pb = ball.gameObject.AddComponent<PunishBall>();
                    pb.StartFly(pos, flyDir, ball, (PunishBall punishBall, GameObject hitBall) => {
                        OnPunishBallHitBall(punishBall, hitBall);
                    });
                    mPunishBalls.Add(pb);
                }
            }
        }

        Shooter.FillQueue();
    }

    /// <summary>
    /// A punishment ball fills the empty slot where it lands and shakes it like a player shot. With
    /// no hit ball it is just removed; removing the last one from the list lets aiming resume.
    /// </summary>
    private void OnPunishBallHitBall(PunishBall punishBall, GameObject hitBall) {
        if (hitBall != null) {
            string centerBallID = mMap.GetBallIDByPosition(punishBall.transform.position);
            if (centerBallID != string.Empty && mMap.GetBall(centerBallID) == null) {
                string[] splits = centerBallID.Split("_".ToCharArray());
                int layerNum = int.Parse(splits[0]);
                int phaseIndex = int.Parse(splits[1]);
                int ballIndex = int.Parse(splits[2]);
                var ballColor = punishBall.mBall.mColorType;
                var newBall = mMap.CreateANewBall(EBallType.Color, ballColor, layerNum, phaseIndex, ballIndex);

                if (newBall != null) { //反作用力
                    punishBall.transform.parent = mMap.GetCenter().transform;
                    Vector3 centerBallLocalPos = punishBall.transform.localPosition;
                    Vector3 shakeDirInLocalSpace = newBall.transform.localPosition - centerBallLocalPos;
                    StartCoroutine(ShakeBall(newBall, shakeDirInLocalSpace));
                }
            }
        }

        mPunishBalls.Remove(punishBall);
        Destroy(punishBall.gameObject);
    }

    /// <summary>
    /// Lets the map run its per-turn update after every finished shot.
    /// </summary>
    private void OnNewTurn() {
        mMap.OnNewTurn();

        if (GameLogic.sLevelID == 1 && mMap.GetBallCount() == 0)
            GuideMgr.ShowGuide("引导-射击核心提示");
    }

    /// <summary>
    /// The spin tip shows only if the player owns a spin item.
    /// </summary>
    private void OnBallWillCollideEvent(System.Object param) {
        if(ItemMgr.mInstance.GetItemCnt(ItemId.Spin) > 0)
            m_UseSpinTip.Show();
    }

    /// <summary>
    /// Shakes the ball in the centre's local space, starting toward the given direction at 4 units
    /// per second. The swing is half the given distance, at least 0.05, and each reversal cuts it
    /// to 60%: 0.05, 0.03, 0.018 and so on. After six reversals the ball snaps back to its slot.
    /// </summary>
    private IEnumerator ShakeBall(Ball ball, Vector3 shakeDirInLocalSpace) {

        var centerObj = mMap.GetCenter().gameObject;
        var ballDestLocalPos = ball.gameObject.transform.localPosition;
        var ballCurPos = ballDestLocalPos;
        var moveDir = shakeDirInLocalSpace.normalized;
        var maxMoveDistance = shakeDirInLocalSpace.magnitude * 0.5f;
        maxMoveDistance = Math.Max(0.050f, maxMoveDistance);
        float moveSpeed = 4.0f;
        int moveCount = 0;
        while (moveCount < 6) {

            ballCurPos += moveDir * moveSpeed * Time.deltaTime;
            if ((ballCurPos - ballDestLocalPos).magnitude >= maxMoveDistance) {
                ballCurPos = ballDestLocalPos + moveDir * maxMoveDistance;
                moveDir = -moveDir;

                maxMoveDistance *= 0.6f;
                moveCount++;
            }

            ball.gameObject.transform.localPosition = ballCurPos;
            yield return null;
        }

        ball.gameObject.transform.localPosition = ballDestLocalPos;
    }

    //游戏胜利
    private void OnGameWin() {
        // Only the first result of a round counts; a later win or loss is ignored until
        // UseSpinToContinue resets it.
        if (GameLogic.mInstance.mGameResult != EGameResult.NotYet) return;

        GameLogic.mInstance.mGameResult = EGameResult.Win;

        // In debug mode stars, awards and scores are not saved.
        if (!DebugMode.IsDebugMode) {

            int oldLevelStars = GlobalData.GetLevelStars(GameLogic.sLevelID);
            // Stored stars keep the best result for the level.
            GlobalData.SetLevelStars(GameLogic.sLevelID, Mathf.Max(oldLevelStars, GameLogic.mInstance.mCurStar));

            //openNextLevel
            GlobalData.sCurPassedLevel = Mathf.Max(GlobalData.sCurLevel, GlobalData.sCurPassedLevel);

            //奖励道具
            GameLogic.mInstance.mAwardItemID = 0;
            // The award goes only the first time a level above 5 reaches 3 stars. The item ID is 1
            // or 2, since the int Range excludes 3; levels 6–10 give two, later levels one.
            if (oldLevelStars < 3 && GameLogic.mInstance.mCurStar == 3 && GameLogic.sLevelID > 5) {
                var awardItemID = (ushort)UnityEngine.Random.Range(1, 3);
                GameLogic.mInstance.mAwardItemID = awardItemID;
                if (GameLogic.sLevelID <= 10)
                    GameLogic.mInstance.mAwardItemCount = 2;
                else
                    GameLogic.mInstance.mAwardItemCount = 1;
                ItemMgr.mInstance.AddItem(awardItemID, GameLogic.mInstance.mAwardItemCount);
                UmengMgr.Bonus(ItemMgr.GetItemNameForAnalyze(awardItemID), GameLogic.mInstance.mAwardItemCount, 0, 1);
            }

            //分数记录
            bool bNewHighScore = GlobalData.UpdateLevelScore(GameLogic.sLevelID, GameLogic.mInstance.mCurStar
                                                             , GameLogic.mInstance.mComplimentCount[(int)EComplimentCount.ThreeTime]
                                                             , GameLogic.mInstance.mComplimentCount[(int)EComplimentCount.TwoTime]
                                                             , GameLogic.mInstance.mComplimentCount[(int)EComplimentCount.OneTime]);
            // The total score is reported only when this level's score is a new high.
            if (bNewHighScore) {
                GameCenterMgr.ReportScore(GlobalData.TotalScore, "com.alvotor.testapp.scorerank1");
            }

            Debug.Log("LevelScore:" + GlobalData.GetLevelScore(GameLogic.sLevelID) + " | newHighScore=" + bNewHighScore);

            GlobalData.Save();
        }

        // Stops the centre from turning, clears every ball and hides the centre sprite behind the
        // break effect before the result screen.
        var center = mMap.GetCenter();
        if (center)
            center.GetComponent<Rigidbody>().freezeRotation = true;
        mMap.DeleteAllBalls();
        center.GetComponent<SpriteRenderer>().enabled = false;
        var effect = EffectCreator.CreateEffect("CenterBreak");
        EffectCreator.ScaleEffectAccordingToScreenRatio(effect);
        effect.transform.position = center.transform.position;
        Destroy(effect, 2);
        SoundMgr.PlaySoundEffect("Win");
        SoundMgr.StopMusic();
        // A win waits 0.8 s before the result state, while a loss waits 0.5 s.
        Invoke("ChangeToResultState", 0.8f);
    }

    private void ChangeToResultState() {
        // After a loss the reason is "HitBomb" or "HitWall"; otherwise it is whatever was last
        // set, empty unless a loss set it.
        GameLogic.mInstance.ChangeState("Result", mGameLoseReason);
    }

    private void OnGameLose(string reason) {
        // A loss freezes the centre's rotation so the map stops moving while the result is shown.
        if (GameLogic.mInstance.mGameResult != EGameResult.NotYet) return;
        GameLogic.mInstance.mGameResult = EGameResult.Lose;
        mGameLoseReason = reason;

        var center = mMap.GetCenter();
        if (center)
            center.GetComponent<Rigidbody>().freezeRotation = true;
        SoundMgr.PlaySoundEffect("Lose");
        SoundMgr.StopMusic();
        Invoke("ChangeToResultState", 0.5f);
    }

    private void OnBallHitWall(System.Object param) {
        // Raised through EventMgr with the Ball as parameter.
        Ball b = (Ball)param;
        if (b.mLiveTime < 0.5f) { //刚出生立刻碰到边界需要消掉
            mMap.DeleteBall(b);
            return;
        }

        // During the spin animation wall contacts end nothing.
        if (mAnimating) return;

        var newEffect = EffectCreator.CreateEffect("HitWall");
        EffectCreator.ScaleEffectAccordingToScreenRatio(newEffect);
        newEffect.transform.position = b.transform.position + new Vector3(0, 0, -0.01f);
        var dir = b.transform.position - mMap.GetCenter().transform.position;

        // The effect turns to face the side hit, judged by the larger offset from the centre:
        // right side 180°, above −80°, below 80°, left side unrotated.
        if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y)) {
            if (dir.x > 0) {
                newEffect.transform.Rotate(0, 0, 180);
            }
        }
        else {
            if (dir.y > 0) {
                newEffect.transform.Rotate(0, 0, -80);
            }
            else {
                newEffect.transform.Rotate(0, 0, 80);
            }
        }
        Destroy(newEffect, 4f);
        OnGameLose("HitWall");
    }

    /// <summary>
    /// 转动小球链条删除脱落小球
    /// </summary>
    public void SpinWheel() {

        // Input stays blocked until SpinWheelProcess ends; the balls to drop are found before the
        // spin starts.
        mAnimating = true;

        var losingBallList = mMap.FindSpinLosingBalls();
        StartCoroutine(SpinWheelProcess(losingBallList));
    }

    private IEnumerator SpinWheelProcess(List<Ball> losingBallList) {
        var newEffect = EffectCreator.CreateEffect("Spin");
        EffectCreator.ScaleEffectAccordingToScreenRatio(newEffect);
        newEffect.transform.position = mMap.GetCenter().transform.position + new Vector3(0, 0, -0.1f);
        Destroy(newEffect, 5f);

        SoundMgr.PlaySoundEffect("UseSpinItem");

        var centerRigidbody = mMap.GetCenter().GetComponent<Rigidbody>();
        Vector3 angularVelocity = centerRigidbody.angularVelocity;
        angularVelocity.z = 1f;
        // Spin-up from 1 rad/s grows 7% per frame to at least 35, about 53 frames, and the chosen
        // balls are deleted at that peak.
        while (angularVelocity.z < 35f) {
            angularVelocity.z *= 1.07f;
            centerRigidbody.angularVelocity = angularVelocity;
            yield return null;
        }

        foreach (var ball in losingBallList) {
            mMap.DeleteBall(ball);
        }

        // Slowdown is 1% per frame above 2 rad/s and 10% below, until 0.1, then z is set to
        // exactly 0. Each frame this overwrites the centre's z angular velocity.
        while (angularVelocity.z > 0.10f) {
            if (angularVelocity.z < 2.0f) angularVelocity.z *= 0.9f;
            else angularVelocity.z *= 0.99f;
            
            centerRigidbody.angularVelocity = angularVelocity;
            yield return null;
        }

        angularVelocity.z = 0;
        centerRigidbody.angularVelocity = angularVelocity;
        yield return null;

        mAnimating = false;
    }

    private void OnAddStar(System.Object param) {
    }

    //UI
    public void OnReturnBtn() {
        // Fades out over 1.5 s, then loads the menu scene with a flag to open the level page.
        ScreenSwitchBlackout.Show(1.5f, () => {
            MenuMgr.sJumpToLevelPageAtStartup = true;
            SceneManager.LoadScene("Menu");
        });
    }

    public void OnShopBtn() {
        ShopMgr.Show(() => { Debug.Log("Buy Success"); }, () => { Debug.Log("Buy Failed"); });
    }

    public void OnShareBtn() {
        Application.OpenURL(VersionInfo.CurChannelInfo().mShareUrl);
    }

    //other
    private void UseSpinToContinue() {
        // Entered through OnStateEnter after a loss: any shot still flying is discarded and the
        // queue refilled, then the result and reason are reset, rotation is unfrozen and one spin
        // item is used up.
        if (mFlyBall != null) {
            Destroy(mFlyBall.gameObject);
            mFlyBall = null;
            Shooter.FillQueue();
        }

        GameLogic.mInstance.mGameResult = EGameResult.NotYet;
        mGameLoseReason = string.Empty;
        var center = mMap.GetCenter();
        if (center)
            center.GetComponent<Rigidbody>().freezeRotation = false;
        ItemMgr.mInstance.UseItem(ItemId.Spin);
    }
}
