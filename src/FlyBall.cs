/*
 * Moves a shot ball in the XY plane at a fixed speed and sphere-casts each frame's step against
 * walls, resting balls and the center. Each contact is reported to an IFlyBallEventDelegate.
 * StartFly sets the start and velocity and stores the delegate, which every contact callback uses
 * without a null check. Hitting a resting ball snaps the flyer into contact and stops it, while
 * walls and the center are only reported.
 */
using UnityEngine;

public class FlyBall : MonoBehaviour {
    public const float FLY_SPEED = 15.0f;

    [HideInInspector]
    public Ball mBall;

    [HideInInspector]
    public float mFlyTime = 0;

    public Vector3 mVelocity = Vector3.zero;

    IFlyBallEventDelegate mEventDelegate;

    int mHitWallCount = 0;
    string mLastHitWall = string.Empty;

    float mBallSize = 1;

    GameObject mTailEffect;

    // Use this for initialization
    void Start() {
        mBall = GetComponent<Ball>();

        mBallSize = GetComponent<SpriteRenderer>().bounds.size.x;

        // On the FlyBall layer the ball is outside the Wall, Ball and BallCenter mask, so its own
        // casts skip it.
        gameObject.layer = LayerMask.NameToLayer("FlyBall");
        mLastHitWall = string.Empty;

        GameObject tailEffectObj = EffectCreator.CreateEffect("BallTail");
        EffectCreator.ScaleEffectAccordingToScreenRatio(tailEffectObj);

        Vector3 scale = tailEffectObj.transform.localScale;
        // Setting the parent keeps world scale, so the saved value is put back as local scale and
        // the tail scales with the ball.
        tailEffectObj.transform.parent = transform;
        tailEffectObj.transform.localScale = scale;
        tailEffectObj.transform.localPosition = Vector3.zero;
        
        mTailEffect = tailEffectObj;
    }

    // Update is called once per frame
    void Update() {
        UpdateMovement();

        mFlyTime += Time.deltaTime;
    }

    public void SetDelegate(IFlyBallEventDelegate eventDelegate) {
        mEventDelegate = eventDelegate;
    }

    void UpdateMovement() {
        if (mVelocity.x == 0 && mVelocity.y == 0)
            return;

        float ballSize = GameMap.BallDiameter * UIAdapter.ScaleRatio;

        Vector3 curPosition = transform.position;
        // Each step is capped at 0.9 ball diameters, keeping it shorter than a ball. For example,
        // diameter 1, speed 15 and a 0.1 s frame give 1.5, cut to 0.9.
        Vector3 offset = mVelocity.normalized * Mathf.Min(ballSize * 0.9f, mVelocity.magnitude * Time.deltaTime);

        transform.position = transform.position + offset;

        LayerMask layerMask = LayerMask.GetMask("Wall", "Ball", "BallCenter");

        // The cast starts from the old position and runs along the step, covering the path just
        // moved.
        RaycastHit[] hits = Physics.SphereCastAll(curPosition, ballSize * 0.5f, offset, offset.magnitude, layerMask);

        foreach (RaycastHit hit in hits) {
            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Wall")) {
                RaycastHit wallHitInfo;
                // Hits on the wall named last are skipped, so one contact counts once. The ray
                // along the velocity finds the contact point the ball is moved to.
                if (hit.collider.gameObject.name != mLastHitWall) {
                    if (Physics.Raycast(curPosition, mVelocity, out wallHitInfo, offset.magnitude, LayerMask.GetMask("Wall"))) {
                        mHitWallCount++;
                        transform.position = wallHitInfo.point;

                        mEventDelegate.OnFlyballHitWall(hit.collider.gameObject, mHitWallCount);
                        mLastHitWall = hit.collider.gameObject.name;
                    }
                }
            }
            else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Ball")) {
                Vector3 dirToBall = hit.collider.transform.position - transform.position;

                float tValue = Vector3.Dot(offset, dirToBall);

                // Grazing test: if the step is nearly perpendicular to the ball (|dot| up to 0.35)
                // and its center is at least 0.8 sprite widths away, the flyer passes by.
                if (Mathf.Abs(tValue) <= 0.35f && dirToBall.magnitude >= mBallSize * 0.8f) {
                    // Continue fly
                }
                else {
                    if (hit.collider.gameObject.GetComponent<Ball>().mIsFlyBall == true) {
                        // flyball hits another flyball, never happen
                        continue;
                    }
                    else {
                        // vec_1 projects the ball center onto the flight line, and d = |vec -
                        // vec_1| is the sideways gap. ss = D cos(asin(d/D)) = sqrt(D^2 - d^2), and
                        // backing off ss leaves the centers one diameter D apart. For example, D =
                        // 1 with a ball 3 ahead and 0.6 aside stops at 3 - 0.8 = 2.2.
                        Vector3 vec = hit.collider.gameObject.transform.position - curPosition;
                        Vector3 vec_1 = mVelocity.normalized * Vector3.Dot(mVelocity.normalized, vec);
                        float alpha = Mathf.Asin((vec - vec_1).magnitude / ballSize);
                        float ss = ballSize * Mathf.Cos(alpha);

                        Vector3 dir = (vec_1 - (mVelocity.normalized * ss));

                        transform.position = curPosition + dir;
                        mVelocity = Vector3.zero;

                        mEventDelegate.OnFlyBallHitBall(hit.collider.gameObject, offset.normalized);
                        
                        // The tail is detached and stopped, then destroyed after 0.5 s so the
                        // trail can fade.
                        if (mTailEffect != null) {
                            mTailEffect.transform.parent = null;
                            mTailEffect.GetComponent<ParticleSystem>().Stop();
                            Destroy(mTailEffect, 0.5f);
                        }
                        break;
                    }
                }
            }
            else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("BallCenter")) {
                // Velocity is left unchanged here, and later handling is up to the delegate.
                mEventDelegate.OnFlyballHitCenter(hit.collider.gameObject, offset.normalized);
                break;
            }
        }
    }

    public void StartFly(Vector3 from, Vector3 to, IFlyBallEventDelegate eventDelegate) {
        transform.position = from;
        to.z = from.z;

        // Speed is always FLY_SPEED, and z is zeroed so the ball stays in its starting plane.
        mVelocity = (to - from).normalized * FLY_SPEED;
        mVelocity.z = 0;
        SetDelegate(eventDelegate);
    }
}
