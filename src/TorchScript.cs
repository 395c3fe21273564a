/*
 * Makes the attached light flicker by setting a random intensity between minBrightness and
 * maxBrightness every flickerSpeed seconds while the object is active.
 */
using UnityEngine;
using System.Collections;

//Make the candlelight flicker, wow!
public class TorchScript : MonoBehaviour 
{
	private Light light;
	public float minBrightness;
	public float maxBrightness;
	public float flickerSpeed;

	void Start () 
	{
		light = GetComponent<Light>();
		StartCoroutine(FlickerLight(flickerSpeed));
	}
	
	void Update () 
	{

	}

	IEnumerator FlickerLight(float speed)
	{
		while (gameObject.activeSelf)
		{
			light.intensity = Random.Range(minBrightness, maxBrightness);
			yield return new WaitForSeconds(speed);
		}
	}
}
