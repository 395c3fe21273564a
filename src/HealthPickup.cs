/*
 * Heals the player who touches this trigger, plays a pickup sound, then removes itself.
 */
using UnityEngine;

public class HealthPickup : MonoBehaviour {

	public float healAmount;
	
	void OnTriggerEnter(Collider other)
	{
		// Any collider not tagged Player passes through with no effect.
		if(other.tag == "Player")
		{
			other.GetComponent<CharacterScript>().characterHealth += healAmount;
			other.GetComponent<CharacterScript>().source.PlayOneShot(other.GetComponent<CharacterScript>().healthPickup);
			Destroy(gameObject);
		}
	}
}
