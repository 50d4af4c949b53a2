/*
 * Keeps up to three center fish around the loaded map's center and places them on named anchor
 * transforms. A static instance, set while enabled, lets static calls change the fish count. Extra
 * fish are destroyed from the end of the list, and new ones spawn at score bar stars and swim in
 * with CenterFish.MoveTo. Each arrival snaps all fish to the layout for the current count.
 * OnMapLoaded must come first, because Init reads the anchors from the map center it supplies.
 */
using System.Collections.Generic;
using UnityEngine;

public class FishMgr : MonoBehaviour {
	public GameObject m_FishPrefab;
    public Transform m_ScoreBarTrans;

    private BallCenter mMapCenter;

    Transform[] m_CenterFishTrans_1 = new Transform[1];
    Transform[] m_CenterFishTrans_2 = new Transform[2];
    Transform[] m_CenterFishTrans_3 = new Transform[3];

    List<CenterFish> mFishList = new List<CenterFish>();

    static FishMgr mInstance = null;

    void Start() {
    }

    void OnEnable() {
        // Every static entry point does nothing while this is null, that is, while the component
        // is disabled.
        mInstance = this;

        EventMgr.AddEventHandler("UpdateCenterFishes", UpdateCenterFishes);
    }

    void OnDisable() {
        mInstance = null;

        EventMgr.RemoveEventHandler("UpdateCenterFishes", UpdateCenterFishes);
    }

    public static void OnMapLoaded(BallCenter center) {
        if (mInstance == null)
            return;

        mInstance.mMapCenter = center;

        // Init runs 0.01 s later, not inside this call, and reads mMapCenter then.
        mInstance.Invoke("Init", 0.01f);
    }

    void Init() {
        Transform fishPos = mMapCenter.transform.Find("FishPos_1");
        // Each anchor is detached to the scene root, keeping its world pose apart from the
        // center's hierarchy. All six anchor names must exist under the center.
        fishPos.parent = null;
        m_CenterFishTrans_1[0] = fishPos;

        fishPos = mMapCenter.transform.Find("FishPos_2_1");
        fishPos.parent = null;
        m_CenterFishTrans_2[0] = fishPos;

        fishPos = mMapCenter.transform.Find("FishPos_2_2");
        fishPos.parent = null;
        m_CenterFishTrans_2[1] = fishPos;
        
        fishPos = mMapCenter.transform.Find("FishPos_3_1");
        fishPos.parent = null;
        m_CenterFishTrans_3[0] = fishPos;

        fishPos = mMapCenter.transform.Find("FishPos_3_2");
        fishPos.parent = null;
        m_CenterFishTrans_3[1] = fishPos;

        fishPos = mMapCenter.transform.Find("FishPos_3_3");
        fishPos.parent = null;
        m_CenterFishTrans_3[2] = fishPos;   

        // Fish from an earlier map are destroyed, so each Init ends with exactly one fish on the
        // single-fish anchor.
        if (mFishList.Count > 0) {
            foreach (CenterFish fish in mFishList)
                Destroy(fish.gameObject);

            mFishList.Clear();
        }

        CreateFirstCenterFish();
    }

    void CreateFirstCenterFish() {
        GameObject fishObj = GameObject.Instantiate(mInstance.m_FishPrefab);
        fishObj.name = "Fish" + (mFishList.Count + 1);

        CenterFish fish = fishObj.GetComponent<CenterFish>();
        fish.mIndex = mFishList.Count;
        
        mFishList.Add(fish);

        SetFishTransform(fishObj, m_CenterFishTrans_1[0]);
    }

    void SetFishTransform(GameObject fishObj, Transform toTrans) {
        fishObj.transform.position = toTrans.position;
        fishObj.transform.rotation = toTrans.rotation;
        fishObj.transform.localScale = toTrans.localScale;
    }

    public void UpdateCenterFishes(object param) {
        Transform[] posArray = null;

        // The count picks the layout: 1, 2 or 3 fish use the matching anchor array, with fish i on
        // anchor i. Any other count leaves positions alone.
        if (mFishList.Count == 1)
            posArray = m_CenterFishTrans_1;

        else if (mFishList.Count == 2)
            posArray = m_CenterFishTrans_2;

        else if (mFishList.Count == 3)
            posArray = m_CenterFishTrans_3;

        if (posArray != null) {
            for (int i = 0; i < mFishList.Count; i++) {
                SetFishTransform(mFishList[i].gameObject, posArray[i]);
            }
        }
    }

    /// <summary>
    /// Returns the last anchor of the layout the list will have after one more fish. For example, 1
    /// fish returns FishPos_2_2, and 3 or more fish return null.
    /// </summary>
    Transform GetNextFishCenterTransform() {
        if (mFishList.Count == 0)
           return m_CenterFishTrans_1[0];
        
        else if (mFishList.Count == 1)
           return m_CenterFishTrans_2[1];

        else if (mFishList.Count == 2)
           return m_CenterFishTrans_3[2];

        return null;
    }

    static public void SetFishCount(int fishCount) {
        if (mInstance == null)
            return;

        // Shrinking keeps at least one fish. For example, 3 fish and a target of 0 give
        // deleteCount 3, cut to 2, leaving fish 0. The index check also never removes element 0.
        if (mInstance.mFishList.Count > fishCount) {
            int deleteCount = mInstance.mFishList.Count - fishCount;
            if (deleteCount == mInstance.mFishList.Count)
                deleteCount--;

            // Removing from the end lets the remaining fish keep their list positions.
            for (; deleteCount > 0; deleteCount--) {
                int index = mInstance.mFishList.Count - 1;
                if (index <= 0)
                    break;

                CenterFish fish = mInstance.mFishList[index];

                Destroy(fish.gameObject);

                mInstance.mFishList.RemoveAt(index);
            }

            mInstance.UpdateCenterFishes(null);
        }
        else if (mInstance.mFishList.Count < fishCount) {
            int addCount = fishCount - mInstance.mFishList.Count;
            int delayIndex = 0;

            // Each new fish starts at the score bar star matching its list index. It is delayed
            // 0.3 s more than the one before, so a batch arrives one after another.
            while (addCount > 0) {
                GameObject fishObj = GameObject.Instantiate(mInstance.m_FishPrefab);
                fishObj.name = "Fish" + (mInstance.mFishList.Count + 1);
                CenterFish newFish = fishObj.GetComponent<CenterFish>();
                newFish.mIndex = mInstance.mFishList.Count;

                Transform destTrans = mInstance.GetNextFishCenterTransform();

                Vector3 starPos = ScoreBar.GetStarWorldPos(mInstance.mFishList.Count);
                // The star is put 0.5 units below the map center's z and written to
                // m_ScoreBarTrans. That transform then supplies the position, rotation and scale
                // that SetFishTransform copies.
                starPos = starPos + new Vector3(0, 0, mInstance.mMapCenter.transform.position.z - 0.5f);
                mInstance.m_ScoreBarTrans.position = starPos;
                mInstance.SetFishTransform(fishObj, mInstance.m_ScoreBarTrans);  

                newFish.mIndex = mInstance.mFishList.Count;
                // The fish is listed before it arrives, so the next destination and the arrival
                // layout both count it.
                mInstance.mFishList.Add(newFish);

                newFish.MoveTo(destTrans, delayIndex * 0.3f, () => {
                    mInstance.OnFishMovedToCenter(newFish);
                });

                addCount--;
                delayIndex++;
            }
        }
    }

    /// <summary>
    /// On arrival the fish returns to idle and all fish snap to the current layout. A star glow
    /// shows for 2 seconds, 0.01 units lower in z than the center, with a sound.
    /// </summary>
    void OnFishMovedToCenter(CenterFish fish) {
        fish.StopSwim();
 
        UpdateCenterFishes(null);

        GameObject effectObj = EffectCreator.CreateEffect("StarGlow");
        effectObj.transform.position = mMapCenter.transform.position + new Vector3(0, 0, -0.01f);

        Destroy(effectObj, 2.0f);

        SoundMgr.PlaySoundEffect("FishInCenter", 1f);
    }

    static public bool HasSwimmingFish() {
        if (mInstance == null)
            return false;

        foreach (CenterFish fish in mInstance.mFishList) {
            if (fish.IsSwimming == true)
                return true;
        }

        return false;
    }

    static public void CenterFishMoveToStar(int fishIndex, Transform destTrans, float delay, System.Action finishAction) {
        if (mInstance == null)
            return;

        if (fishIndex < 0 || mInstance.mFishList.Count <= fishIndex)
            return;

        CenterFish fish = mInstance.mFishList[fishIndex];
        fish.MoveTo(destTrans, delay, finishAction);
    }

    static public CenterFish GetFish(int fishIndex) {
        if (mInstance == null)
            return null;

        if (fishIndex < 0 || mInstance.mFishList.Count <= fishIndex)
            return null;

        return mInstance.mFishList[fishIndex];
    }

    static public void DeleteFish(CenterFish fish) {
        if (mInstance == null)
            return;

        // The other fish are not re-laid out and their mIndex values are not updated.
        mInstance.mFishList.Remove(fish);

        Destroy(fish.gameObject);
    }
}
