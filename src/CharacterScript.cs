/*
 * Drives one character. FixedUpdate turns input or the Player-tagged object's position into
 * rigidbody velocity, Update starts attacks and refreshes the health bar, and coroutines run
 * attacks, hit stun, sprite flips and death. Attack, TakeDamage and Death share the canMove and
 * canAttack flags: all three clear them, and the first two restore them after their waits. Damage
 * is the entry point for hits from other objects. When health drops below 1, Death either removes
 * the character or, for the player, ends the run and reloads the first scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

//The script that applies to all living characters, including the player.
public class CharacterScript : MonoBehaviour 
{
	/// <summary>
	/// Selects the movement branch in FixedUpdate: HUMAN reads input axes and ENEMY1 walks toward
	/// target; any other value gets no movement from FixedUpdate.
	/// </summary>
	public CharacterType playerControlled;
	public float characterHealth;
	public float maxHealth;
	public Image healthBarFull;
	public Image healthBarHurt;
	public GameObject[] drops;
	/// <summary>
	/// Compared in Death against an integer roll from 1 to 99, so it acts as a percentage: 100 or
	/// more always drops, and 1 or less never does.
	/// </summary>
	public float dropChance;

	public float verticalWalkSpeed;
	public float horizontalWalkSpeed;
	public float flipSpeed;
	public GameObject characterSprite;

	public float attackStartUpTime;
	public float attackActiveTime;
	public float attackRecoveryTime;
	public GameObject attackHitbox;
	public float stunTime;

	public GameObject hitParticle;
	public GameObject deathParticle;

	public AudioSource source;
	public AudioClip attack;
	public AudioClip hit;
	public AudioClip healthPickup;
	public AudioClip deathTune;

	private Animator anim;

	/// <summary>
	/// Set at the start of a flip rather than the end, so FixedUpdate does not start a second flip
	/// toward the same side on the next step.
	/// </summary>
	private Direction characterDirection;
	private Rigidbody rigid;
	/// <summary>
	/// Built up one axis at a time in FixedUpdate; an axis that is not reassigned keeps its
	/// previous value.
	/// </summary>
	private Vector3 characterVelocity;

	public Text name;

	private GameObject target;
	private GameManager gameManager;
	/// <summary>
	/// Kept so Death can stop an attack still in progress.
	/// </summary>
	private IEnumerator attackRoutine;
	private bool canAttack = true;
	public bool canMove = true;

	void Start () 
	{
		if (transform.tag == "Player")
		{
			name.text = GameObject.FindGameObjectWithTag("Menu").GetComponent<StartMenuScript>().playerName;
		}
		else if (name != null) name.text = "Player";

		source = GetComponent<AudioSource>();

		// The GameManager is looked up on the MainCamera-tagged object, the same object that holds
		// CameraScript.
		gameManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<GameManager>();
		anim = characterSprite.GetComponent<Animator>();
		rigid = GetComponent<Rigidbody>();
		// Every character, the player included, targets the Player-tagged object, but only the
		// ENEMY1 branch reads it.
		target = GameObject.FindGameObjectWithTag("Player");
	}

	// Update is called once per frame
	void Update () 
	{
		if (Input.GetKeyDown(KeyCode.K) || Input.GetButtonDown("Fire1")) 
		{
			// canAttack stays false for the whole Attack coroutine, so presses made during an
			// attack start nothing.
			if (canAttack && characterHealth > 0) StartCoroutine(attackRoutine = Attack());
		}

		// For example, 30 of 60 health fills half the bar. The cap below runs after this, so a
		// value over maxHealth reaches the bar for one frame first.
		healthBarFull.fillAmount = characterHealth/maxHealth;
			
		if (characterHealth > maxHealth) characterHealth = maxHealth;
	}

	void FixedUpdate ()
	{
		if (canMove && playerControlled == CharacterType.HUMAN) 
		{
			//Update the vertical position based on input.
			if (Input.GetAxis("Vertical") != 0)
			{
				// The axis value scales the speed, so a half-tilted stick walks at half speed.
				characterVelocity.z = verticalWalkSpeed * Input.GetAxis("Vertical");
			}
			else
			{
				characterVelocity.z = 0;
			}
			
			//Update the horizontal position based on input.
			if (Input.GetAxis("Horizontal") != 0) 
			{
				if (characterDirection == Direction.LEFT && Input.GetAxis("Horizontal") > 0)
				{
					StartCoroutine(FlipDirection(Direction.RIGHT));
				}
				
				else if (characterDirection == Direction.RIGHT && Input.GetAxis("Horizontal") < 0)
				{
					StartCoroutine(FlipDirection(Direction.LEFT));	
				}
				
				characterVelocity.x = horizontalWalkSpeed * Input.GetAxis("Horizontal");
			}
			else
			{
				characterVelocity.x = 0;
			}
			
			//Move based on calculations.
			characterVelocity.y = rigid.velocity.y;
			// y was copied from the rigidbody just above, so gravity and knockback on y survive
			// this assignment.
			rigid.velocity = characterVelocity;
		} 
		else if (canMove && playerControlled == CharacterType.ENEMY1)
		{
			//Update the vertical position based on player position.
			if (target.transform.position.z < transform.position.z)
			{
				// Enemies chase on both ground axes at full speed. If z is exactly equal to the
				// target's, z velocity keeps its last value.
				characterVelocity.z = -verticalWalkSpeed;
			}
			else if (target.transform.position.z > transform.position.z)
			{
				characterVelocity.z = verticalWalkSpeed;
			}
			
			//Update the horizontal position based on players position.
			if (target.transform.position.x < transform.position.x)
			{
				characterVelocity.x = -horizontalWalkSpeed;
				if (characterDirection == Direction.RIGHT)
				{
					StartCoroutine(FlipDirection(Direction.LEFT));
				}
			}
			else if (target.transform.position.x > transform.position.x)
			{
				characterVelocity.x = horizontalWalkSpeed;
				if (characterDirection == Direction.LEFT)
				{
					StartCoroutine(FlipDirection(Direction.RIGHT));
				}
			}
			
			//Move based on calculations.
			rigid.velocity = characterVelocity;
		}

		// Only the player's animator gets WalkSpeed, and it uses horizontal speed alone, so
		// walking straight along z reads as zero.
		if (anim != null && transform.tag == "Player")
		{	
			anim.SetFloat("WalkSpeed", Mathf.Abs(characterVelocity.x));
		}
	}

	//Flips sprite when player changes direction.
	private IEnumerator FlipDirection(Direction targetDirection)
	{
		// Turns the sprite by flipSpeed each physics step until it reaches 180 or returns to 0.
		// With flipSpeed 40, the angle goes 0, 40 and on to 160, then 200 ends the loop and is
		// snapped to 180. Going back, it runs from 180 down to 20, then -20 reads as 340, which
		// ends the loop and is snapped to 0.
		if (characterDirection == Direction.RIGHT)
		{
			characterDirection = Direction.LEFT;

			//Smoothly flip until sprite is facing the opposite direction.
			while (characterSprite.transform.rotation.eulerAngles.y < 180) 
			{
				characterSprite.transform.Rotate(0,flipSpeed,0);
				yield return new WaitForFixedUpdate();
			}

			if (characterSprite.transform.rotation.eulerAngles.y > 180) 
			{
				characterSprite.transform.rotation = Quaternion.Euler(0,180,0);
			}
		} 

		else if (characterDirection == Direction.LEFT)
		{
			characterDirection = Direction.RIGHT;

			//Smoothly flip until sprite is facing the opposite direction.
			while (characterSprite.transform.rotation.eulerAngles.y > 0 && characterSprite.transform.rotation.eulerAngles.y <= 180) 
			{
				characterSprite.transform.Rotate(0,-flipSpeed,0);
				yield return new WaitForFixedUpdate();
			}

			// Past 0 the angle wraps to just under 360.
			if (characterSprite.transform.rotation.eulerAngles.y > 180) 
			{
				characterSprite.transform.rotation = Quaternion.Euler(0,0,0);
			}
		}

		yield return null;
	}

	/// <summary>
	/// Runs the attack in three timed phases: startup, hitbox active, then recovery. Movement and
	/// further attacks stay blocked throughout.
	/// </summary>
	private IEnumerator Attack()
	{	
		//Attack only if not currently attacking.
		if (canAttack)
		{
			if (anim != null)
			{
				//Set isAttacking to true to make the animator play.
				anim.SetBool("IsAttacking", true);
			}
			
			canAttack = false;
			canMove = false;

			source.PlayOneShot(attack);

			characterVelocity = Vector3.zero;
			
			yield return new WaitForSeconds(attackStartUpTime);
			
			//Activate attack hitbox during attack.
			attackHitbox.SetActive(true);
			
			// The hitbox only touches targets while active. For example, 0.2 s startup, 0.1 s
			// active and 0.3 s recovery lock the character for 0.6 s in total.
			yield return new WaitForSeconds(attackActiveTime);
			attackHitbox.SetActive(false);
			
			yield return new WaitForSeconds(attackRecoveryTime);
			
			if (anim != null)
			{
				//Set isAttacking to false to stop looping animations.
				anim.SetBool("IsAttacking", false);
			}
			
			canAttack = true;
			canMove = true;
		}
	}

	//Damages character and triggers stun.
	public void Damage(int damage)
	{
		// Hits go through a coroutine so the stun wait does not block the caller.
		StartCoroutine(TakeDamage(damage));
	}

	public IEnumerator TakeDamage(int damage)
	{
		// Characters already at zero health or below ignore further hits.
		if (characterHealth > 0)
		{
			characterHealth -= damage;
			
			Debug.Log(transform.name + " has taken " + damage + " damage!");
			Instantiate(hitParticle, transform.position, Quaternion.identity);

			source.PlayOneShot(hit);

			//Kill character if health is less than 1.
			if (characterHealth < 1) 
			{
				// For example, 3 health minus 5 gives -2, which is below 1, so Death starts; a
				// remainder of 0.5 also counts as dead.
				StartCoroutine(Death());
				yield return null;
			}

			canMove = false;
			canAttack = false;

			//Adds knockback
			if (characterDirection == Direction.LEFT)
			{
				// Knockback adds 2 units of speed against the facing direction and 2 units upward
				// to the current velocity.
				rigid.velocity = new Vector3(rigid.velocity.x + 2, rigid.velocity.y + 2, rigid.velocity.z);
			}
			else if (characterDirection == Direction.RIGHT)
			{
				rigid.velocity = new Vector3(rigid.velocity.x - 2, rigid.velocity.y + 2, rigid.velocity.z);
			}

			yield return new WaitForSeconds(1);

			// A character that died meanwhile stays still.
			canMove = characterHealth > 0;
			canAttack = characterHealth > 0;
		}
	}

	public IEnumerator Death()
	{
		//Remove character from play
		canAttack = false;
		canMove = false;
		// Ends a running attack so that it cannot restore canMove and canAttack after death.
		if (attackRoutine != null) StopCoroutine(attackRoutine);
		rigid.velocity = Vector3.zero;

		Debug.Log(transform.name + " has been killed!");

		//If player, end game
		if (transform.tag == "Player")
		{
			// Fades to black; it only goes to black if the screen is fully clear at this moment.
			gameManager.camera.ToggleScreenFade();
			source.Stop();
			source.PlayOneShot(deathTune);

			// Only a strictly higher count replaces the saved score, so a tie keeps the earlier
			// name.
			if (gameManager.roomsCleared > PlayerPrefs.GetInt("HighScore", 0))
			{
				PlayerPrefs.SetInt("HighScore", gameManager.roomsCleared);
				PlayerPrefs.SetString("HighScoreName", name.text);
			}

			// The Menu object is destroyed, and the first scene loads after 3 seconds.
			Destroy(GameObject.FindGameObjectWithTag("Menu"));

			yield return new WaitForSeconds(3);

			Application.LoadLevel(0);
		}
		else
		{
			// The integer roll excludes 100, so it lands from 1 to 99. With dropChance 25, rolls 1
			// to 24 drop one item chosen uniformly from drops, which then must not be empty.
			if (Random.Range(1,100) < dropChance)
			{
				//Drop an item
				Instantiate(drops[Random.Range(0,drops.Length)], transform.position, Quaternion.identity);
			}

			Instantiate(deathParticle, transform.position, Quaternion.identity);
			Destroy(gameObject);
		}

		yield return null;
	}
}
