// Stand-in for Unity's MonoBehaviour (life cycle state, coroutines, Invoke) and the yield instructions.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;

        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal bool mDone;            // finished or stopped
        internal int mFrame;            // frame of the last yield
        internal double mDue;           // scaled time a WaitForSeconds ends
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken;
        internal bool mOnEnabled;   // OnEnable sent and OnDisable not yet
        internal bool mStarted;

        public static void print(object message) { Debug.Log(message); }

        // Brings the life cycle in line with the object's state: Awake on first activation, OnEnable/OnDisable
        // on changes; coroutines stop when the object goes inactive. Held while a scene builds or a copy is made.
        internal void Sync()
        {
            if (Host.sHold > 0 || mDestroyed)
            {
                return;
            }
            bool active = gameObject.activeInHierarchy && !gameObject.IsAsset;
            if (active && !mAwoken)
            {
                mAwoken = true;
                Host.Call(this, "Awake", null);
                active = gameObject.activeInHierarchy && !mDestroyed;
            }
            if (active && mEnabled && !mOnEnabled)
            {
                mOnEnabled = true;
                Host.Call(this, "OnEnable", null);
            }
            else if ((!active || !mEnabled) && mOnEnabled)
            {
                mOnEnabled = false;
                Host.Call(this, "OnDisable", null);
            }
            if (!active)
            {
                StopAllCoroutines();
            }
        }

        // Runs the routine up to its first yield now; the rest runs after Update in later frames.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { mOwner = this, mRoutine = routine };
            Host.sCoroutines.Add(c);
            Host.Advance(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.mDone = true;
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Host.sCoroutines)
            {
                if (c.mOwner == (object)this)
                {
                    c.mDone = true;
                }
            }
        }

        // Calls the named method (private too) after time seconds of scaled time.
        public void Invoke(string methodName, float time)
        {
            Host.sInvokes.Add((this, methodName, Host.sTime + time));
        }

        public void CancelInvoke(string methodName)
        {
            Host.sInvokes.RemoveAll(i => i.owner == (object)this && i.method == methodName);
        }
    }
}
