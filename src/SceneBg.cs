/*
 * Holds the Fish found under this background and passes a danger position to each of them.
 * InitFishes must be called first, as GS_Ready does, or SetFlyBallPos reaches no fish.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneBg : MonoBehaviour
{
    List<Fish> mFishList = new List<Fish>();

	// Use this for initialization
	void Start () {
	}

    public void SetFlyBallPos(Vector3 ballPos)
    {
        foreach (Fish f in mFishList)
        {
            // Copies the fish's own z, so the z test in Rush's bounds check passes and only x and
            // y decide.
            ballPos.z = f.transform.position.z;
            f.Rush(ballPos);
        }
    }

    public void InitFishes()
    {
        Fish[] fishArray = transform.GetComponentsInChildren<Fish>();
        foreach (Fish f in fishArray)
        {
            mFishList.Add(f);
        }
    }
}
