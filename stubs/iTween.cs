// Stand-in for the iTween animation library: MoveTo/ScaleTo/MoveBy/ScaleBy with "position", "scale",
// "amount", "time", "delay" and "easetype". A component on the target runs its tweens in Update with
// Time.deltaTime; a new move or scale replaces the running one of the same kind; it removes itself when idle.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    // easeOutExpo is the library's default ease when a call names none.
    public enum EaseType { easeInOutCubic, easeOutQuart, easeOutElastic, easeInBack, easeOutBack, linear, easeOutExpo }

    class Tween
    {
        public bool mIsBy;       // mTo holds an offset (move) or a factor (scale) until the tween starts
        public Vector3 mFrom;
        public Vector3 mTo;
        public float mTime;
        public float mDelay;
        public float mElapsed;
        public bool mStarted;
        public EaseType mEase;
    }

    // [0] move (transform.position), [1] scale (transform.localScale)
    Tween[] mTweens = new Tween[2];
    bool mDying;

    public static Hashtable Hash(params object[] keyValues)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < keyValues.Length; i += 2)
        {
            table[keyValues[i]] = keyValues[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Add(target, 0, false, (Vector3)args["position"], args); }
    public static void MoveTo(GameObject target, Vector3 position, float time) { Add(target, 0, false, position, Hash("time", time)); }
    public static void MoveBy(GameObject target, Hashtable args) { Add(target, 0, true, (Vector3)args["amount"], args); }
    public static void ScaleTo(GameObject target, Hashtable args) { Add(target, 1, false, (Vector3)args["scale"], args); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { Add(target, 1, false, scale, Hash("time", time)); }
    public static void ScaleBy(GameObject target, Vector3 amount, float time) { Add(target, 1, true, amount, Hash("time", time)); }

    static void Add(GameObject target, int kind, bool isBy, Vector3 to, Hashtable args)
    {
        // A component that already removed itself this frame is skipped.
        iTween runner = null;
        foreach (iTween c in target.GetComponents<iTween>())
        {
            if (!c.mDying)
            {
                runner = c;
            }
        }
        if (runner == null)
        {
            runner = target.AddComponent<iTween>();
        }

        Tween tween = new Tween();
        tween.mIsBy = isBy;
        tween.mTo = to;
        tween.mTime = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.mDelay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        tween.mEase = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
        runner.mTweens[kind] = tween;
    }

    void Update()
    {
        for (int kind = 0; kind < mTweens.Length; ++kind)
        {
            if (mTweens[kind] != null && Step(kind, mTweens[kind]))
            {
                mTweens[kind] = null;
            }
        }
        if (mTweens[0] == null && mTweens[1] == null)
        {
            mDying = true;
            Destroy(this);
        }
    }

    // Returns true when the tween has reached its target.
    bool Step(int kind, Tween tween)
    {
        tween.mElapsed += Time.deltaTime;
        if (tween.mElapsed < tween.mDelay)
        {
            return false;
        }
        if (!tween.mStarted)
        {
            tween.mStarted = true;
            tween.mFrom = kind == 0 ? transform.position : transform.localScale;
            if (tween.mIsBy)
            {
                tween.mTo = kind == 0 ? tween.mFrom + tween.mTo
                    : new Vector3(tween.mFrom.x * tween.mTo.x, tween.mFrom.y * tween.mTo.y, tween.mFrom.z * tween.mTo.z);
            }
        }

        float t = tween.mTime > 0f ? Math.Min(1f, (tween.mElapsed - tween.mDelay) / tween.mTime) : 1f;
        Vector3 value = t >= 1f ? tween.mTo : tween.mFrom + (tween.mTo - tween.mFrom) * Ease(tween.mEase, t);
        if (kind == 0)
        {
            transform.position = value;
        }
        else
        {
            transform.localScale = value;
        }
        return t >= 1f;
    }

    // Standard easing curves: t in [0,1] -> progress, 0 at 0 and 1 at 1.
    static float Ease(EaseType ease, float t)
    {
        const float c1 = 1.70158f;
        const float c3 = c1 + 1f;
        switch (ease)
        {
            case EaseType.easeInOutCubic:
                return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
            case EaseType.easeOutQuart:
                return 1f - (float)Math.Pow(1f - t, 4);
            case EaseType.easeOutElastic:
                return t <= 0f ? 0f : t >= 1f ? 1f : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
            case EaseType.easeInBack:
                return c3 * t * t * t - c1 * t * t;
            case EaseType.easeOutBack:
                return 1f + c3 * (float)Math.Pow(t - 1f, 3) + c1 * (float)Math.Pow(t - 1f, 2);
            case EaseType.easeOutExpo:
                return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
            default:
                return t;
        }
    }
}
