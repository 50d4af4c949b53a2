/*
 * Manages the queue of ball colours waiting to be shot, the slot sprites that show it, and the
 * aiming line. Static methods route to the single instance set in Awake, and all of them except
 * QueueCount return quietly if none exists. FillQueue, PushQueue and UpdateQueueColors start
 * coroutines that serialize on mAnimating, so one animation finishes before the next edits mQueue,
 * and ShootABall refuses to fire while any of them runs. A shot removes the queue head and hides
 * slot 0; PushQueue then slides the rest forward and tops the queue up with colours taken from the
 * map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Shooter : MonoBehaviour {

    public GameObject[] m_ShootingQueue;
    public GameObject m_TempBall;
    public GameObject m_LaserOnEffect;
    public LineRenderer m_ShootingLine;

    [HideInInspector]
    bool mShootingLineReflection = false;

    /// <summary>
    /// Logical queue of colours, with the head at index 0. It can be longer than the slot array;
    /// only the first m_ShootingQueue.Length entries are drawn.
    /// </summary>
    List<EColorType> mQueue = new List<EColorType>();
    int mQueueMaxLength = 5;

    Vector3[] mShootingBallsInitPos;
    Vector3[] mShootingBallsInitScale;

    /// <summary>
    /// Set for the whole run of each queue coroutine; it acts as a lock between them and blocks
    /// ShootABall.
    /// </summary>
    bool mAnimating = false;

    GameMap mMap = null;

	// Use this for initialization
    void Awake()
    {
        mInstance = this;
    }

    void OnDestroy()
    {
        ShowShootingLine(false);
        mInstance = null;
    }

	void Start () {

        m_TempBall.SetActive(false);
        m_LaserOnEffect.SetActive(false);

        // The queue length comes from the level data, independent of how many slots exist.
        mQueueMaxLength = GameLogic.sLevelData.mShootBallCount;
        
        mShootingBallsInitPos   = new Vector3[m_ShootingQueue.Length];
        mShootingBallsInitScale = new Vector3[m_ShootingQueue.Length];
        for (int i = 0; i < m_ShootingQueue.Length; ++i)
        {
            mShootingBallsInitPos[i] = m_ShootingQueue[i].transform.position;
            mShootingBallsInitScale[i] = m_ShootingQueue[i].transform.localScale;
            m_ShootingQueue[i].SetActive(false);
        }

        SetShootingLineReflection(false);
        // Called after caching slot positions, since the fill coroutine places slots relative to
        // them.
        FillQueue();
	}

    public static void SetGameMap(GameMap map)
    {
        if (mInstance == null)
        { 
            return;
        }
        mInstance.mMap = map;
    }

    public static int QueueCount
    {
        // Unlike the other statics, this has no instance check and needs a live Shooter.
        get { return mInstance.mQueue.Count; }
    }

    public static void FillQueue()
    {
        if (mInstance == null) 
        { 
            return;
        }
        mInstance.StartCoroutine(mInstance.FillQueueProcess());
    }

    IEnumerator FillQueueProcess()
    {
        while (mAnimating) 
        { 
            yield return null; 
        }
        // Waits until SetGameMap supplies a map, because colours are drawn from it.
        while (mMap == null)
        { 
            yield return null; 
        }

        mAnimating = true;

        List<EColorType> colorList = mMap.GetBallsColorList();

        while (mQueue.Count < mQueueMaxLength)
        {
            if (colorList.Count > 0)
            {
                // Picks uniformly among the entries of the returned list; if the map reports no
                // colours, Blue is used instead.
                mQueue.Add(colorList[Random.Range(0, colorList.Count)]);
            }
            else
            {
                mQueue.Add(EColorType.Blue);
            }
        }

        Vector3 tmpDown = new Vector3(0f, -2f);
        for (int i = 0; i < m_ShootingQueue.Length; ++i)
        {
            if (i < mQueue.Count)
            {
                m_ShootingQueue[i].GetComponent<SpriteRenderer>().sprite = Ball.GetBallSprite(mQueue[i]);

                if (!m_ShootingQueue[i].activeInHierarchy)
                {
                    m_ShootingQueue[i].SetActive(true);
                    // Newly shown slots start 2 units below home and rise over 0.3 s, staggered by
                    // 0.05 s. Slots that are already visible only get their sprite replaced.
                    m_ShootingQueue[i].transform.position = mShootingBallsInitPos[i] + tmpDown;
                    iTween.MoveTo(m_ShootingQueue[i], mShootingBallsInitPos[i], 0.3f);
                    yield return new WaitForSeconds(0.05f);
                }
            }
            else
            {
                m_ShootingQueue[i].SetActive(false);
            }
        }

        if (m_ShootingQueue.Length > 0 && mShootingLineReflection)
        {
            m_LaserOnEffect.SetActive(true);
        }

        yield return new WaitForSeconds(0.3f);

        mAnimating = false;
    }

    public static FlyBall ShootABall(Vector3 toPos, IFlyBallEventDelegate eventDelegate)
    {
        if (mInstance == null)
        {
            return null;
        }

        if (mInstance.mQueue.Count == 0)
        { 
            return null;
        }

        if (mInstance.mAnimating)
        { 
            return null;
        }

        // Rejects targets at or below the front ball's height, so shots can only go upward.
        if (toPos.y <= mInstance.m_ShootingQueue[0].transform.position.y)
        { 
            return null;
        }

        EColorType eColorType = mInstance.mQueue[0];

        Ball ball = GS_Game.CreateABallObj(EBallType.Color, 
            eColorType, 
            mInstance.m_ShootingQueue[0].transform.position, 
            "FlyBall");

        ball.mIsFlyBall = true;
        FlyBall flyBall = ball.gameObject.AddComponent<FlyBall>();
        flyBall.StartFly(mInstance.m_ShootingQueue[0].transform.position, toPos, eventDelegate);

        // The queue is not refilled here; the slots stay shifted until PushQueue runs.
        mInstance.mQueue.RemoveAt(0);
        mInstance.m_ShootingQueue[0].SetActive(false);
        if (mInstance.mShootingLineReflection)
        {
            mInstance.m_LaserOnEffect.SetActive(false);
        }

        if (mInstance.mShootingLineReflection)
        {
            SoundMgr.PlaySoundEffect("ShootLaser", 0.6f);
        }
        else
        { 
            SoundMgr.PlaySoundEffect("ShootNormal", 0.5f);
        }
        return flyBall;
    }

    public static void PushQueue(int addBallCnt)
    {
        if (mInstance == null)
        { 
            return;
        }
        mInstance.StartCoroutine(mInstance.PushQueueProcess(addBallCnt));
    }

    IEnumerator PushQueueProcess(int addBallCnt)
    {
        while (mAnimating)
        { 
            yield return null; 
        }
        mAnimating = true;

        // move out current balls
        for (int i = 1; i < m_ShootingQueue.Length; ++i)
        {
            if (!m_ShootingQueue[i].activeInHierarchy)
            {
                break;
            }

            iTween.MoveTo(m_ShootingQueue[i], mShootingBallsInitPos[i - 1], 0.2f);
            iTween.ScaleTo(m_ShootingQueue[i], mShootingBallsInitScale[i - 1], 0.2f);
        }

        yield return new WaitForSeconds(0.23f);
        
        // After the slide, every slot snaps back home and is redrawn from mQueue. Because the head
        // was removed, slot i now shows the colour that was behind it, so the slide and the redraw
        // line up visually.
        for (int i = 0; i < m_ShootingQueue.Length; ++i)
        {
            m_ShootingQueue[i].transform.position   = mShootingBallsInitPos[i];
            m_ShootingQueue[i].transform.localScale = mShootingBallsInitScale[i];
            if (i < mQueue.Count)
            {
                m_ShootingQueue[i].SetActive(true);
                m_ShootingQueue[i].GetComponent<SpriteRenderer>().sprite = Ball.GetBallSprite(mQueue[i]);
            }
            else
            {
                m_ShootingQueue[i].SetActive(false);
            }
        }

        if (m_ShootingQueue.Length > 0 && mShootingLineReflection)
        {
            m_LaserOnEffect.SetActive(true);
        }

        List<EColorType> colorList = mMap.GetBallsColorList();
        
        Vector3 tmpDown = new Vector3(0f, -2f);
        // Adds at most addBallCnt balls, capped by both the level's queue length and the slot
        // count. For example, with 5 slots, a maximum of 5 and 4 queued, a push of 3 adds only one
        // ball, which goes into slot 4.
        for (int i = 0; i < addBallCnt; ++i)
        {
            if (mQueue.Count >= mQueueMaxLength)
            { 
                break; 
            }

            if (mQueue.Count >= m_ShootingQueue.Length)
            { 
                break; 
            }

            if (colorList.Count > 0)
            {
                mQueue.Add(colorList[Random.Range(0, colorList.Count)]);
            }
            else
            {
                mQueue.Add(EColorType.Blue);
            }

            // in animation
            int idx = mQueue.Count - 1;

            m_ShootingQueue[idx].SetActive(true);
            m_ShootingQueue[idx].transform.position = mShootingBallsInitPos[idx] + tmpDown;
            iTween.MoveTo(m_ShootingQueue[idx], mShootingBallsInitPos[idx], 0.3f);
            
            m_ShootingQueue[idx].GetComponent<SpriteRenderer>().sprite = Ball.GetBallSprite(mQueue[idx]);
            
            yield return new WaitForSeconds(0.05f);
        }

        // check for ball colours no longer on the map
        if (colorList.Count > 0)
        {
            // Balls whose colour has disappeared from the map are recoloured: they dip down, swap
            // sprite, then rise back. Balls past the slots wait until a push moves them in.
            for (int i = 0; i < mQueue.Count && i < m_ShootingQueue.Length; ++i)
            {
                if (!colorList.Contains(mQueue[i]))
                {
                    mQueue[i] = colorList[Random.Range(0, colorList.Count)];
                    iTween.MoveTo(m_ShootingQueue[i], mShootingBallsInitPos[i] + tmpDown, 0.1f);
                    yield return new WaitForSeconds(0.15f);

                    m_ShootingQueue[i].GetComponent<SpriteRenderer>().sprite = Ball.GetBallSprite(mQueue[i]);
                    iTween.MoveTo(m_ShootingQueue[i], mShootingBallsInitPos[i], 0.2f);
                }
            }
        }

        yield return new WaitForSeconds(0.3f);

        mAnimating = false;
    }

    public static void UpdateQueueColors()
    {
        if (mInstance == null)
        {
            return;
        }
        mInstance.StartCoroutine(mInstance._UpdateQueueColors());
    }
    
    IEnumerator _UpdateQueueColors()
    {
        while (mAnimating)
        {
            // Polls every 0.1 s rather than every frame.
            yield return new WaitForSeconds(0.1f);
        }

        mAnimating = true;

        Vector3 tmpDown = new Vector3(0f, -2f);
        // Unlike FillQueueProcess, this reads mMap without waiting for it, so the map must already
        // be set.
        List<EColorType> colorList = mMap.GetBallsColorList();
        if (colorList.Count > 0)
        {
            for (int i = 0; i < mQueue.Count && i < m_ShootingQueue.Length; ++i)
            {
                if (!colorList.Contains(mQueue[i]))
                {
                    mQueue[i] = colorList[Random.Range(0, colorList.Count)];
                    iTween.MoveTo(m_ShootingQueue[i], mShootingBallsInitPos[i] + tmpDown, 0.1f);
                    yield return new WaitForSeconds(0.15f);

                    m_ShootingQueue[i].GetComponent<SpriteRenderer>().sprite = Ball.GetBallSprite(mQueue[i]);
                    iTween.MoveTo(m_ShootingQueue[i], mShootingBallsInitPos[i], 0.2f);
                }
            }
        }

        yield return new WaitForSeconds(0.3f);

        mAnimating = false;
    }

    public static void UpdateShootingLine(Vector3 mousePos)
    {
        if (mInstance == null)
        {
            return;
        }

        // The target is flattened onto the ball's plane, nudged 0.01 in z, so the direction and
        // all raycasts stay in XY.
        Vector3 toPoint = Camera.main.ScreenToWorldPoint(mousePos);
        Vector3 fromPoint = mInstance.m_ShootingQueue[0].transform.position;

        fromPoint.z += 0.01f;
        toPoint.z = fromPoint.z;

        List<Vector3> posList = new List<Vector3>();
        posList.Add(fromPoint);
        Vector3 newPoint = fromPoint;
        Vector3 dir = (toPoint - fromPoint).normalized;

        int layerMask = LayerMask.GetMask("Wall", "BallCenter", "Ball");
        // The point budget gives one segment normally, or three segments (two bounces) in laser
        // mode.
        int linecount = mInstance.mShootingLineReflection ? 4 : 2;
        while (posList.Count < linecount)
        {
            RaycastHit hitInfo;
            if (Physics.Raycast(newPoint, dir, out hitInfo, 1000f, layerMask))
            {
                newPoint = hitInfo.point;
                posList.Add(newPoint);

                // A hit on a ball or a ball centre ends the line at that point.
                if (hitInfo.collider.gameObject.layer == LayerMask.NameToLayer("Ball"))
                {
                    break;
                }

                if (hitInfo.collider.gameObject.layer == LayerMask.NameToLayer("BallCenter"))
                {
                    break;
                }

                // Walls are told apart by their GameObject names. A name containing bottom ends
                // the line, top flips the vertical direction, and left or right flips the
                // horizontal one.
                if (hitInfo.collider.gameObject.name.ToLower().Contains("bottom"))
                {
                    break;
                }

                if (hitInfo.collider.gameObject.name.ToLower().Contains("top"))
                {
                    dir.y = -dir.y;
                }
                else if (hitInfo.collider.gameObject.name.ToLower().Contains("left"))
                {
                    dir.x = -dir.x;
                }
                else if (hitInfo.collider.gameObject.name.ToLower().Contains("right"))
                {
                    dir.x = -dir.x;
                }
            }
            else
            {
                // With no hit within 1000 units the line ends at the last point, so a miss on the
                // first cast leaves only the start point.
                break;
            }
        }

        mInstance.m_ShootingLine.positionCount = posList.Count;
        mInstance.m_ShootingLine.SetPositions(posList.ToArray());
    }

    public static void ShowShootingLine(bool show)
    {
        if (mInstance == null)
        {
            return;
        }

        mInstance.m_ShootingLine.gameObject.SetActive(show);
        if (mInstance.mQueue.Count > 0)
        {
            EColorType eColorType = mInstance.mQueue[0];
            Color col = Ball.GetBallColor(eColorType);
            mInstance.m_ShootingLine.startColor = col;
            // Multiplying a Color scales alpha as well, so the line's end is both darker and more
            // transparent than its start.
            mInstance.m_ShootingLine.endColor = col * 0.7f;
        }
    }

    public static void SetShootingLineReflection(bool reflection)
    {
        if (mInstance == null)
        {
            return;
        }

        mInstance.mShootingLineReflection = reflection;
        // Only enabling the laser plays a sound; disabling it, as Start does, stays silent.
        mInstance.m_LaserOnEffect.SetActive(reflection);
        if (reflection)
        { 
            SoundMgr.PlaySoundEffect("UseLaserItem", 1f);
        }
    }

    static Shooter mInstance = null;
}
