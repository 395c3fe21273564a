/*
 * Destroys its own game object expireTime seconds after Start begins the countdown coroutine.
 */
using UnityEngine;
using System.Collections;

public class ExpireScript : MonoBehaviour {

	public float expireTime;
	
	// Use this for initialization
	void Start () { 
		StartCoroutine(Expire());
	}
	
	IEnumerator Expire() 
	{
		yield return new WaitForSeconds(expireTime);
		Destroy(gameObject);	
	}
	
}
