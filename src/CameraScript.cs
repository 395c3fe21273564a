/*
 * Keeps the camera on the player's x position and fades a black UI image in or out each time a
 * fade is toggled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

//Responsible for camera controls.
public class CameraScript : MonoBehaviour 
{

	public GameObject player;
	public Image blackScreen;
	public float fadeSpeed;

	// Use this for initialization
	void Start () 
	{
		player = GameObject.FindGameObjectWithTag("Player");
	}

	void LateUpdate () 
	{
		transform.position = new Vector3(player.transform.position.x, transform.position.y, transform.position.z);
	}

	public void ToggleScreenFade()
	{
		// A new toggle cancels any fade still running, and the direction is then chosen from the
		// current alpha.
		StopAllCoroutines();
		StartCoroutine(FadeShowScreen());
	}

	IEnumerator FadeShowScreen()
	{
		// Only a fully clear screen fades to black, and any partial alpha fades back to clear.
		// Each 0.01 alpha step waits fadeSpeed seconds, so a full fade takes 100 waits.
		if (blackScreen.color.a <= 0)
		{
			while (blackScreen.color.a < 1) 
			{
				blackScreen.color = new Color(0,0,0,blackScreen.color.a + 0.01f);
				yield return new WaitForSeconds(fadeSpeed);
			}
			blackScreen.color = new Color(0,0,0,1);
		}
		else
		{
			while (blackScreen.color.a > 0) 
			{
				blackScreen.color = new Color(0,0,0,blackScreen.color.a - 0.01f);
				yield return new WaitForSeconds(fadeSpeed);
			}
			blackScreen.color = new Color(0,0,0,0);
		}
	}
}
