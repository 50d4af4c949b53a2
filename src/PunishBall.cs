/*
 * Flies a ball straight at 10 units per second and sphere-casts each step against resting balls
 * and the center. The first contact, or going 50 units from the start, is reported to the action
 * given in StartFly. Ball contact snaps it beside that ball as in FlyBall, but with tighter
 * grazing limits and no step cap.
 */
using UnityEngine;

public class PunishBall : MonoBehaviour {
	[HideInInspector]
    public Ball mBall;

    System.Action<PunishBall, GameObject> mCollisionAction;

    Vector3 mVelocity = Vector3.zero;
    Vector3 mFromPos = Vector3.zero;

    float mBallSize = 1;

    void Start() {
        mBallSize = GetComponent<SpriteRenderer>().bounds.size.x;
    }

    void Update() {
        // Nothing moves before StartFly, and once a contact zeroes the velocity, Update does
        // nothing more.
        if (mBall == null)
            return;

        if (mVelocity.x == 0 && mVelocity.y == 0)
            return;

        Vector3 curPosition = transform.position;
        Vector3 offset = mVelocity * Time.deltaTime;

        transform.position = transform.position + offset;

        float ballSize = GameMap.BallDiameter * UIAdapter.ScaleRatio;

        LayerMask layerMask = LayerMask.GetMask("Ball", "BallCenter");

        RaycastHit[] hits = Physics.SphereCastAll(curPosition, ballSize * 0.5f, offset, offset.magnitude, layerMask);

        foreach (RaycastHit hit in hits) {
        	if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Ball")) {
                Vector3 dirToBall = hit.collider.transform.position - transform.position;
                float tValue = Vector3.Dot(offset, dirToBall);
                // The ball passes by when the step is nearly perpendicular (|dot| up to 0.25) and
                // the other center is at least 0.88 sprite widths away.
                if (Mathf.Abs(tValue) <= 0.25f && dirToBall.magnitude >= mBallSize * 0.88f) {
                    // Continue fly
                }
                else {
                    if (mCollisionAction != null) {
                        // Same stop point as FlyBall: back off sqrt(D^2 - d^2) from the projected
                        // center so the centers end one diameter apart.
                        Vector3 vec = hit.collider.gameObject.transform.position - curPosition;
                        Vector3 vec_1 = mVelocity.normalized * Vector3.Dot(mVelocity.normalized, vec);
                        float alpha = Mathf.Asin((vec - vec_1).magnitude / ballSize);
                        float ss = ballSize * Mathf.Cos(alpha);

                        Vector3 dir = (vec_1 - (mVelocity.normalized * ss));

                        transform.position = curPosition + dir;
                        mVelocity = Vector3.zero;

                        mCollisionAction(this, hit.collider.gameObject);
                    }
                    break;
                }
            }
            else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("BallCenter")) {
			    if (mCollisionAction != null) {
					mVelocity = Vector3.zero;
					mCollisionAction(this, hit.collider.gameObject);
				}
				break;
			}
    	}

        // Past 50 units from the start the ball stops, and the action gets null in place of a hit
        // object.
        if ((transform.position - mFromPos).magnitude >= 50) {
            mVelocity = Vector3.zero;
            if (mCollisionAction != null) {
                mCollisionAction(this, null);
            }
        }
    }

    public void StartFly(Vector3 fromPos, Vector3 flyDir, Ball ball, System.Action<PunishBall, GameObject> collisionAction) {
    	transform.position = fromPos;
    	mBall = ball;

        mFromPos = fromPos;

    	mVelocity = flyDir.normalized * 10;

    	mCollisionAction = collisionAction;
    }
}
