/*
 * Fish wander around their starting height and dart away when a point comes near them. Start
 * records the spawn position and starts the Swim coroutine, which keeps picking targets and moving
 * there with iTween. Rush stops that coroutine, moves the fish 2 units away over 0.8 s and uses
 * Invoke to call OnCompleteFinish once the dart ends. OnCompleteFinish then restarts Swim. The
 * fish faces left or right by the sign of its x scale: a positive sign means it faces +x.
 */
using UnityEngine;
using System.Collections;
using System;

public class Fish : MonoBehaviour
{
    Vector3 mInitPos;
    /// <summary>
    /// Keeps the handle of the running Swim coroutine so that Rush can stop that exact coroutine.
    /// </summary>
    Coroutine mSwimCoroutine;
    /// <summary>
    /// Set while a dart is in progress so that repeated Rush calls do nothing until
    /// OnCompleteFinish clears it.
    /// </summary>
    bool mRushing = false;
    

	// Use this for initialization
	void Start ()
    {
        mInitPos = transform.position;
        mSwimCoroutine = StartCoroutine(Swim());
	}


    IEnumerator Swim()
    {
        Vector3 toPos = new Vector3();
        Vector3 toScale = new Vector3();

        while (true)
        {
            toPos.x = UnityEngine.Random.Range(-4f, 4f);
            toPos.y = mInitPos.y + UnityEngine.Random.Range(-0.5f, 0.5f);
            toPos.z = mInitPos.z;
            Vector3 moveDelta = toPos - transform.position;

            // Pushes a target that is too close further right, so each move covers some distance;
            // for example, a fish at x=1 with a target at x=1.5 gets a new target between 3.5 and
            // 5.5.
            if (moveDelta.magnitude <= 2)
            {
                toPos.x = toPos.x + UnityEngine.Random.Range(2f, 4f);
            }
            moveDelta = toPos - transform.position;
            // The duration is the distance times 1 to 3 seconds per unit, so a 3-unit move takes
            // between 3 and 9 s.
            float time = moveDelta.magnitude * UnityEngine.Random.Range(1.0f, 3.0f);
            iTween.MoveTo(gameObject, iTween.Hash("position", toPos, "time", time, "easetype", iTween.EaseType.easeInOutCubic));
            yield return new WaitForSeconds(0.15f * time);
            toScale = transform.localScale;
            // Flips the sprite to face the direction of travel, shortly after the move has
            // started.
            if (moveDelta.x > 0)
            {
                toScale.x = Mathf.Abs(toScale.x);
            }
            else
            {
                toScale.x = -Mathf.Abs(toScale.x);
            }
            transform.localScale = toScale;

            // Together with the earlier 0.15×time wait, this lets the move finish and adds a short
            // pause before the next target is picked.
            yield return new WaitForSeconds(time + UnityEngine.Random.Range(0.2f, 0.7f));
        }
    }

    public void Rush(Vector3 dangerousPos)
    {
        if (mRushing)
            return;

        SpriteRenderer r = GetComponent<SpriteRenderer>();
        Bounds rushBounds = r.bounds;
        // Grows the sprite bounds by 1 on each axis, so a point just outside the sprite still
        // triggers the dart; Contains also tests z.
        rushBounds.Expand(1);

        Vector3 escapeToPos = transform.position;
        bool rotateDir = false;
        if (rushBounds.Contains(dangerousPos))
        {
            mRushing = true;
            StopCoroutine(mSwimCoroutine);
            // When the danger is in front of the fish, it turns round and flees the other way;
            // when the danger is behind it, the fish keeps facing forward and darts ahead.
            if (transform.localScale.x > 0)
            {
                if (dangerousPos.x > transform.position.x)
                {
                    rotateDir = true;
                    escapeToPos.x -= 2;
                }
                else
                {
                    escapeToPos.x += 2;
                }
            }
            else
            {
                if (dangerousPos.x < transform.position.x)
                {
                    rotateDir = true;
                    escapeToPos.x += 2;
                }
                else
                {
                    escapeToPos.x -= 2;
                }
            }

            if (rotateDir)
            {
                Vector3 s = transform.localScale;
                s.x = -s.x;
                transform.localScale = s;
            }

            iTween.MoveTo(gameObject, iTween.Hash("position", escapeToPos, "time", 0.8f, "easetype", iTween.EaseType.easeOutQuart));


            // The delay matches the 0.8 s tween, so swimming resumes when the dart ends; the
            // string must match the method name.
            Invoke("OnCompleteFinish", 0.8f);
        }
    }


    void OnCompleteFinish()
    {
        mRushing = false;
        mSwimCoroutine = StartCoroutine(Swim());
    }
}
