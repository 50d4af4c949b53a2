/*
 * Starts a coroutine at Start that forces a full garbage collection every second, repeating until
 * the coroutine stops.
 */
using System;
using System.Collections;
using UnityEngine;

public class AutoCollect : MonoBehaviour {

    private float interval = 1f;

	// Use this for initialization
	void Start () {
	    StartCoroutine(Collect());
	}
	
    public IEnumerator Collect()
    {
        while (true)
        {
            yield return new WaitForSeconds(interval);
            GC.Collect();
        }
    }
}
