/*
 * Runs one center fish. It idles with special animations at random times. When told to move, it
 * swaps its swim and center visuals, plays "Move", and steers toward a target in a coroutine that
 * ends by calling back. MoveTo stops the idle timer and StopSwim restarts it, so StopSwim belongs
 * after the finish callback, as FishMgr does.
 */
using UnityEngine;
using System.Collections;

public class CenterFish : MonoBehaviour {
    public Animator m_Animatior;
    public GameObject[] m_ObjsForSwim;
    public GameObject[] m_ObjsForStayInCenter;

    [HideInInspector]
    public int mIndex;
    // Whether the fish is swimming to the center fish area.
    bool mIsSwimming = false;
    public bool IsSwimming {
        get { return mIsSwimming; }
    }

    void Start() {
        // The first special idle comes 6 to 15 seconds after start, and SpecialIdle then
        // reschedules itself.
        Invoke("SpecialIdle", 5 + Random.Range(1f, 10f));
    }

    void Update() {
    }

    public void MoveTo(Transform destTrans, float delay, System.Action finishAction) {
        mIsSwimming = true;

        foreach (GameObject obj in m_ObjsForSwim)
            obj.SetActive(true);
        
        foreach (GameObject obj in m_ObjsForStayInCenter)
            obj.SetActive(false);

        m_Animatior.Play("Move");

        StartCoroutine(_MoveTo(destTrans, delay, finishAction));

        // Stops the self-rescheduling idle chain so no idle trigger plays during the move.
        CancelInvoke("SpecialIdle");
    }

    IEnumerator _MoveTo(Transform destTrans, float delay, System.Action finishAction) {
        float moveSpeed = 2;
        Vector3 initMoveDir = destTrans.position - transform.position;
        float initScale = transform.localScale.x;

        initMoveDir.z = 0;

        // Face the target once before the delay so the fish waits already pointing the right way.
        // Signed from the y component, as in the loop below.
        float initAngle = -Vector3.Angle(Vector3.right, initMoveDir);
        if (initMoveDir.y > 0)
            initAngle = -initAngle;
        transform.Rotate(0, 0, initAngle);

        Vector3 curFlyDir = initMoveDir;

        yield return new WaitForSeconds(delay);
    
        float curTime = 0;
        // The time limit is five times the travel time at the start speed. For example, 4 units
        // away gives 5 * 4 / 2 = 10 seconds, after which the fish stays wherever it is.
        float maxFlyTime = 5 * initMoveDir.magnitude / moveSpeed;
        int stage = 0;
        while (curTime < maxFlyTime) {
            Vector3 curToDestDir = destTrans.position - transform.position;
            curToDestDir.z = 0;
            if (stage == 0) {
                // Stage 0 holds a fixed heading 15 degrees counterclockwise of the first
                // direction. Once the target lies about 84 degrees or more off that direction (dot
                // below 0.1), stage 1 begins.
                curFlyDir = Quaternion.Euler(0, 0, 15) * initMoveDir;

                float dotValue = Vector3.Dot(curToDestDir.normalized, initMoveDir.normalized);
                if (dotValue < 0.1f)
                    stage = 1;
            }
            else if (stage == 1) {
                // This is the to-target vector turned 90 degrees counterclockwise, a circling
                // tangent. Turning it clockwise by 3 + 2t degrees, capped at 85, bends it toward
                // the target (5 degrees at t = 1 s), so the fish spirals in.
                curFlyDir = -Vector3.Cross(curToDestDir, Vector3.forward);
                curFlyDir = Quaternion.Euler(0, 0, Mathf.Max(-85f, -3 - 2f * curTime)) * curFlyDir;
            }

            transform.rotation = Quaternion.identity;
            float ry = -Vector3.Angle(Vector3.right, curFlyDir);
            if (curFlyDir.y > 0)
                ry = -ry;

            transform.Rotate(0, 0, ry);

            Vector3 p = transform.position;
            p += curFlyDir.normalized * moveSpeed * Time.deltaTime;
            transform.position = p;

            // Scale follows the share of the first distance already covered. Lerp clamps it, so a
            // fish farther out than at the start keeps its initial scale.
            float curScale = Mathf.Lerp(initScale, destTrans.localScale.x, 1 - curToDestDir.magnitude / initMoveDir.magnitude);
            transform.localScale = new Vector3(curScale, curScale, curScale);

            if (curToDestDir.magnitude <= 0.5f)
                break;

            curTime += Time.deltaTime;
            moveSpeed = Mathf.Min(5, moveSpeed + 5f * Time.deltaTime);

            yield return null;
        }

        mIsSwimming = false;

        // finishAction is called directly and must not be null. The fish ends within 0.5 units of
        // the target, not on it.
        finishAction();
    }

    public void StopSwim() {
        foreach (GameObject obj in m_ObjsForSwim)
            obj.SetActive(false);

        foreach (GameObject obj in m_ObjsForStayInCenter)
            obj.SetActive(true);

        m_Animatior.Play("Idle");

        Invoke("SpecialIdle", 5 + Random.Range(1f, 10f));
    }

    void SpecialIdle() {
        // Range(0, 100) gives 0 to 99, so Idle2 fires for 51 to 99 (49 in 100) and Idle3 for the
        // rest.
        if (Random.Range(0, 100) > 50)
            m_Animatior.SetTrigger("Idle2");
            
        else
            m_Animatior.SetTrigger("Idle3");

        
        Invoke("SpecialIdle", 5 + Random.Range(1f, 10f));
    }
}
