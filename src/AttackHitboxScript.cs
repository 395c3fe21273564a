/*
 * Damages a CharacterScript on trigger entry: player-owned hitboxes hit Monster-tagged colliders,
 * others hit Player-tagged ones.
 */
using UnityEngine;

public class AttackHitboxScript : MonoBehaviour
{
	public bool playerOwned;
	public int attackDamage;

	private void OnTriggerEnter (Collider other) 
	{
		if (other.tag == "Monster" && playerOwned || other.tag == "Player" && !playerOwned)
		{
			other.transform.GetComponent<CharacterScript>().Damage(attackDamage);
		}
	}
}
