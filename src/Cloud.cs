using UnityEngine;

public class Cloud : MonoBehaviour {

    Vector3 mPos;
    float mSpeed;
    public float mSpeedRatio = 1.0f;

	// Use this for initialization
	void Start () {
        // Speed is 0.05 to 0.2 units per second times the ratio; only the x axis moves.
        mSpeed = mSpeedRatio * Random.Range(0.05f, 0.2f);
        mPos = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
        mPos.x += mSpeed * Time.deltaTime;
        // Wraps from just past 4.5 back to -4.5, so clouds drift right forever; this works only
        // while mSpeed is positive.
        if (mPos.x > 4.5)
        {
            mPos.x = -4.5f;
        }
        transform.position = mPos;
	}
}
