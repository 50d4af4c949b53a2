/*
 * Turns a target at a base speed plus a boost from microphone loudness, counting each pass of its
 * Z angle down through zero as one rotation. Rotations fill a progress bar toward 100, 200 and
 * then 300 for the day's first, second and third award; reaching the target plays an animation,
 * grants the next item in the list and saves. The award count resets on a new calendar day, and
 * the panel hides once the day's awards are used or the clock reads earlier than the last award.
 * Progress is loaded on enable and saved on disable and after each award.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SoundGame : MonoBehaviour
{
	public GameObject m_UIRoot;

	public GameObject m_RotationTarget;
	public Slider m_VolumeSlider;
	public Slider m_Progress;
	public Text m_RotationCount;
	public Image m_ItemIcon;
	public Text m_ItemCount;
	public ushort[] m_ProductionItemIDs;
	public Sprite[] m_ProtuctionItemIcons;
    public Image m_QuestionMark;

	/// <summary>
	/// Rotations needed for each award of the day, indexed by the award count.
	/// </summary>
	private int[] mRotationMaxCount = new int[]{100, 200, 300};
    private int mCurRotationCount;
	private float mSpeed = 5.0f;
	private int mCurItemIdx;
	private bool mAnimating;
	private float mSpeedDelta;
	private AudioClip mRecordedClip;
	private float mCheckAudioTime;
	/// <summary>
	/// Loudest sample seen so far, starting at 1; it only grows, and each new peak is divided by
	/// it.
	/// </summary>
	private float mMaxSoundVolume = 1f;
    private float mCurVolumeProgress;
    private int mMaxAwardCountPerDay = 3;
    private int mCurAwardCount;
    private System.DateTime mLastAwardTime;

    // Use this for initialization
    void Start () 
	{
		// Records the default device into a looping one-second buffer at 44100 Hz, read back every
		// 0.2 seconds.
		mRecordedClip = Microphone.Start(string.Empty, true, 1, 44100);
	}
	
	void OnEnable () 
	{
        // The daily cap is set to the number of thresholds, three here.
        mMaxAwardCountPerDay = mRotationMaxCount.Length;
        LoadData();
        UpdateProgressDisplay();
        CheckAndShowQuestionMark();
	}

    void OnDisable()
    {
        // A stopped award animation no longer holds the display.
        mAnimating = false;
        SaveData();
    }

    void OnDestroy()
    {
        // Start's recording ends with the game.
        Microphone.End(string.Empty);
    }

	void Update () 
	{
		UpdateSoundInput();
	}

    void LoadData()
    {
        mCurRotationCount = CryptoPrefs.GetInt("SG:CurRotationCount", 0);
        mCurItemIdx = CryptoPrefs.GetInt("SG:CurItemIdx", 0);
        mCurAwardCount = CryptoPrefs.GetInt("SG:CurAwardCount", 0);
        long binTime = CryptoPrefs.GetLong("SG:LastAwardTime", 0);
        if (binTime == 0)
        {
            // A date in the past makes the first load count as a new day, so the award count
            // resets.
            mLastAwardTime = new System.DateTime(1999, 01, 01);
        }
        else
        {
            mLastAwardTime = System.DateTime.FromBinary(binTime);
        }
        CheckGameOnOff();
    }

    void SaveData()
    {
        CryptoPrefs.SetInt("SG:CurRotationCount", mCurRotationCount);
        CryptoPrefs.SetInt("SG:CurItemIdx", mCurItemIdx);
        CryptoPrefs.SetInt("SG:CurAwardCount", mCurAwardCount);
        CryptoPrefs.SetLong("SG:LastAwardTime", mLastAwardTime.ToBinary());
        CryptoPrefs.Save();
    }

    void UpdateProgressDisplay()
	{
		if( mAnimating == true )
		{
			return;
		}
        if (m_ProductionItemIDs.Length <= 0)
        {
            m_UIRoot.SetActive(false);
            return;
        }
        if(mCurAwardCount >= mRotationMaxCount.Length)
        {
            m_UIRoot.SetActive(false);
            return;
        }
		if (mCurItemIdx >= m_ProductionItemIDs.Length )
		{
			mCurItemIdx = 0;
		}
        // Example: 50 rotations toward the first award's 100 give 0.5, a grey icon and a hidden
        // count; at 100 the icon turns white.
        float ratio = (float)mCurRotationCount / (float)mRotationMaxCount[mCurAwardCount];
		m_Progress.value = Mathf.Min( 1, ratio );
		m_RotationCount.text = mCurRotationCount.ToString();
		m_ItemIcon.sprite = m_ProtuctionItemIcons[mCurItemIdx];
		ushort itemID = m_ProductionItemIDs[mCurItemIdx];
		int itemCnt = ItemMgr.mInstance.GetItemCnt(itemID);
		m_ItemCount.text = itemCnt.ToString();
        if ( ratio >= 1 )
        {
            m_ItemIcon.color = Color.white;
            m_ItemCount.gameObject.SetActive(true);
        }
        else
        {
            m_ItemIcon.color = Color.gray;
            m_ItemCount.gameObject.SetActive(false);
        }
    }

	void UpdateSoundInput()
	{
		Vector3 euler = m_RotationTarget.transform.rotation.eulerAngles;
		float oldRotZ = euler.z;
		// The angle falls by the total speed in degrees per second: 5 alone is 72 seconds a turn,
		// and at full volume 105 is about 3.4 seconds.
		euler.z += -(mSpeed + mSpeedDelta) * Time.deltaTime;
		float curRotZ = euler.z;
		m_RotationTarget.transform.rotation = Quaternion.Euler(euler);
		// eulerAngles returns 0 to 360, so a turn counts when a small positive angle falls to zero
		// or below within one frame.
		if (oldRotZ > 0 && curRotZ <= 0 )
		{
			AddRotation(1);
		}
		m_VolumeSlider.value = mCurVolumeProgress;
		mCheckAudioTime -= Time.deltaTime;
		if (mCheckAudioTime <= 0)
		{
			mCheckAudioTime = 0.2f;
			if( mRecordedClip != null )
			{
				// Reads the whole buffer and takes its peak absolute sample as the current
				// loudness, as a fraction of mMaxSoundVolume.
				float[] samples = new float[mRecordedClip.samples * mRecordedClip.channels];
				if( mRecordedClip.GetData(samples, 0))
				{
					float curMaxFrequency = 0;
					for (int i = 0; i < samples.Length; i++)
					{
						float fTmp = Mathf.Abs(samples[i]);
						if (fTmp > curMaxFrequency)
						{
							curMaxFrequency = fTmp;
						}
						if (fTmp > mMaxSoundVolume)
						{
							mMaxSoundVolume = fTmp;
						}
					}
					mCurVolumeProgress = Mathf.Min(1, curMaxFrequency / mMaxSoundVolume);
				}
			}
		}
        float toSpeedDelta = Mathf.Min(100 * mCurVolumeProgress, 100);
		// The boost jumps up to a louder target at once but falls only 3 degrees per second each
		// second, so a full boost takes about 33 seconds to fade.
		if (toSpeedDelta > mSpeedDelta)
		{
			mSpeedDelta = toSpeedDelta;
		}
		else if (toSpeedDelta < mSpeedDelta)
		{
			mSpeedDelta = Mathf.Max(0, mSpeedDelta - 3f * Time.deltaTime);
		}
	}

	void AddRotation(int count)
	{
        // Rotations while the panel is hidden are not counted.
        if (m_UIRoot.activeInHierarchy == false)
        {
            return;
        }
		mCurRotationCount += 1;
		UpdateProgressDisplay();
        // Guards the threshold lookup below once the day's awards are used up.
        if(mCurAwardCount >= mRotationMaxCount.Length)
        {
            m_UIRoot.SetActive(false);
            return;
        }
		if (mCurRotationCount >= mRotationMaxCount[mCurAwardCount])
		{
			StartCoroutine(AddItemProcess());
		}
	}

	/// <summary>
	/// Timeline: glow, 0.5 s, sound and growing count, 0.5 s, item granted, 0.7 s, count shrinks, 1
	/// s, count hidden; mAnimating keeps UpdateProgressDisplay from redrawing meanwhile.
	/// </summary>
	IEnumerator AddItemProcess()
	{
		mAnimating = true;
		GameObject eff = EffectCreator.CreateEffect("StarGlow");
		eff.transform.position = m_ItemIcon.transform.position + new Vector3(0, 0, -0.01f);
		Destroy(eff, 2f);
		yield return new WaitForSeconds(0.5f);
		SoundMgr.PlaySoundEffect("GetItem");
		Vector3 oldScale = m_ItemCount.transform.localScale;
		iTween.ScaleBy(m_ItemCount.gameObject, new Vector3(1.5f, 1.5f, 1f), 0.5f);
		yield return new WaitForSeconds(0.5f);
		ushort itemID = m_ProductionItemIDs[mCurItemIdx];
		ItemMgr.mInstance.AddItem(itemID, 1);
        // Leftover turns carry over to the next award. The award is counted with the item, so a
        // panel closed before the animation ends can't grant it again.
        mCurRotationCount -= mRotationMaxCount[mCurAwardCount];
		mCurItemIdx += 1;
		if (mCurItemIdx >= m_ProductionItemIDs.Length)
		{
			mCurItemIdx = 0;
		}
		mCurAwardCount += 1;
        mLastAwardTime = System.DateTime.Now;
		int itemCount = ItemMgr.mInstance.GetItemCnt(itemID);
		m_ItemCount.text = itemCount.ToString();
		yield return new WaitForSeconds(0.7f);
		iTween.ScaleTo(m_ItemCount.gameObject, oldScale, 0.5f);
		yield return new WaitForSeconds(1f);
		m_ItemCount.gameObject.SetActive(false);
		mAnimating = false;
        CheckGameOnOff();
        UpdateProgressDisplay();
        SaveData();
    }

    void CheckGameOnOff()
    {
        bool bEnable = true;
        // A negative span means the clock reads earlier than the last award, which disables the
        // panel.
        if ((System.DateTime.Now - mLastAwardTime).TotalMinutes >= 0)
        {
            if(mLastAwardTime.Date == System.DateTime.Now.Date )
            {
                if (mCurAwardCount >= mMaxAwardCountPerDay)
                {
                    bEnable = false;
                }
            }
            else
            {
                // The first check on a new day resets the count and stores it at once.
                mCurAwardCount = 0;
                CryptoPrefs.SetInt("SG:CurAwardCount",mCurAwardCount);
                CryptoPrefs.Save();
            }
        }
        else
        {
            bEnable = false;
            Debug.Log("Cheated");
        }
        if (bEnable == true)
        {
            m_UIRoot.SetActive(true);
        }
        else
        {
            m_UIRoot.SetActive(false);
            // Hiding the panel also drops any partial progress.
            mCurRotationCount = 0;
        }
    }

    public void OnClickSoundGameRect()
    {
        GuideMgr.ShowGuide("引导-声控");
        // Counts guide openings; on enable, CheckAndShowQuestionMark shows the question mark until
        // the guide has been opened twice.
        int nShowCnt = CryptoPrefs.GetInt("SoundGameGuideShowCnt", 0);
        CryptoPrefs.SetInt("SoundGameGuideShowCnt", nShowCnt + 1);
        CryptoPrefs.Save();
    }

    private void CheckAndShowQuestionMark()
    {
        int nShowCnt = CryptoPrefs.GetInt("SoundGameGuideShowCnt", 0);
        if (nShowCnt < 2)
        {
            m_QuestionMark.gameObject.SetActive(true);
        }
        else
        {
            m_QuestionMark.gameObject.SetActive(false);
        }
    }
}
