// Plays Unity's part in starting the game: builds the title scene (0) and the game scene (1) in
// code, as the Unity scenes hold them, loads scene 0 and runs frames from typed commands.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Play
{
	/// <summary>
	/// This flag is set through the Application.quitting handler. It ends the read loop in Main and
	/// cuts a running wait short.
	/// </summary>
	public static bool quit;

	/// <summary>
	/// Reads until quit is set or input ends, since ReadLine gives null at end of input.
	/// </summary>
	public static void Main()
	{
		Start();
		string line;
		while (!quit && (line = Console.ReadLine()) != null) Command(line);
	}

	// Drops whatever is left of an earlier game, then loads the title as Unity does at launch.
	public static void Start()
	{
		// The scenes and the quitting handler are added only once. Start runs again for every
		// test, and adding them again would append duplicate scenes after indexes 0 and 1 and
		// stack handlers.
		if (Engine.scenes.Count == 0)
		{
			// The order fixes the indexes: LoadLevel(0) builds Title and LoadLevel(1) builds Game.
			Engine.scenes.Add(("title", Title));
			Engine.scenes.Add(("game", Game));
			Application.quitting += () => quit = true;
		}
		quit = false;
		// Without this, an axis held in an earlier run would keep moving the new player.
		Input.axes.Clear();
		// Destroy only queues the object in Engine.doomed. That leaves GameObject.all unchanged
		// while it is enumerated here; the queued objects go at the end of the next frame.
		foreach (var g in GameObject.all) UnityEngine.Object.Destroy(g);
		// LoadLevel only records the index. The wait that follows runs 0.04 / 0.02 = 2 frames. The
		// first frame kills the old objects and builds the title at its end. The second frame
		// sends Start to the title's scripts.
		Application.LoadLevel(0);
		Command("wait 0.04");
	}

	public static void Command(string line)
	{
		// Splitting into at most two parts keeps spaces inside the text of "type" and "hold". A
		// blank line leaves an empty first word and falls through to the help text.
		var words = line.Trim().Split(' ', 2);
		var rest = words.Length > 1 ? words[1] : "";
		switch (words[0])
		{
			// The key is in Input.down for exactly one frame, so a GetKeyDown check sees it once.
			case "press":
				Input.down.Add(rest);
				Engine.Frame();
				Input.down.Clear();
				break;
			case "hold":
				var axis = rest.Split(' ');
				// An axis keeps its value across frames until another hold changes it. The
				// invariant culture lets "0.5" parse whatever the machine's locale.
				Input.axes[axis[0]] = float.Parse(axis[1], CultureInfo.InvariantCulture);
				break;
			case "type":
				// This runs no frame. With no focused field, the text is dropped.
				if (InputField.focused != null) InputField.focused.text += rest;
				break;
			case "wait":
				// Seconds become frames at Time.deltaTime 0.02. For example, "wait 2.6" runs 130
				// frames and "wait 0.04" runs 2. The loop stops early once quit is set.
				for (int i = (int)Math.Round(float.Parse(rest, CultureInfo.InvariantCulture) / Time.deltaTime); i > 0 && !quit; i--) Engine.Frame();
				break;
			case "show":
				// Prints only objects active in the hierarchy, so a child under an inactive parent
				// is left out.
				foreach (var g in GameObject.all.Where(g => g.activeInHierarchy)) Console.WriteLine(Describe(g));
				break;
			default:
				Console.WriteLine("commands: press NAME, hold AXIS VALUE, type TEXT, wait SECONDS, show");
				break;
		}
	}

	static string Describe(GameObject g)
	{
		// Position is the world position. The turn is the y Euler angle, printed as "180" rather
		// than "180.0". Each component found below appends its own field.
		var line = $"{g.name} [{g.tag}] {g.transform.position} turn {g.transform.rotation.eulerAngles.y:0.#}";
		if (g.GetComponent<Text>() is Text text) line += $" text \"{text.text}\"";
		if (g.GetComponent<InputField>() is InputField field) line += $" text \"{field.text}\"";
		if (g.GetComponent<Image>() is Image image) line += $" fill {image.fillAmount:0.##} alpha {image.color.a:0.##}";
		if (g.GetComponent<Light>() is Light light) line += $" light {light.intensity:0.##}";
		if (g.GetComponent<CharacterScript>() is CharacterScript character) line += $" health {character.characterHealth}";
		return line;
	}

	static GameObject Make(string name, string tag = "Untagged", Vector3 at = default, GameObject parent = null)
	{
		var g = new GameObject(name) { tag = tag };
		// The parent is set before the position, so `at` is local to the parent, or world when
		// there is none.
		g.transform.parent = parent?.transform;
		g.transform.localPosition = at;
		return g;
	}

	/// <summary>
	/// A clip is only a named object; the AudioSource stub prints that name when it is played.
	/// </summary>
	static AudioClip Clip(string name) => new AudioClip { name = name };

	/// <summary>
	/// Only Menu carries a script. The other objects exist to be referenced by it.
	/// </summary>
	static void Title()
	{
		var menu = Make("Menu", "Menu");
		menu.AddComponent<AudioSource>();
		var script = menu.AddComponent<StartMenuScript>();
		script.titleScreen = Make("TitleScreen");
		script.nameEntryScreen = Make("NameEntryScreen");
		// The field is a child of NameEntryScreen, so hiding that screen hides the field with it.
		script.inputField = Make("InputField", parent: script.nameEntryScreen).AddComponent<InputField>();
		script.leaderboardText = Make("LeaderboardText").AddComponent<Text>();
		script.eventSystem = Make("EventSystem").AddComponent<EventSystem>();
		script.menuSelect = Clip("menuSelect");
		script.startSound = Clip("startSound");
	}

	/// <summary>
	/// The particles, pickup, torch and monster become prefabs through ToPrefab. That takes them
	/// out of GameObject.all, so tag searches and frames never reach them; only their clones do.
	/// </summary>
	static void Game()
	{
		var hit = Particle("HitParticle", 0.5f);
		var death = Particle("DeathParticle", 1);
		var pickup = Make("HealthPickup", "HealthPickup");
		pickup.AddComponent<HealthPickup>().healAmount = 25;
		pickup.AddComponent<Collider>().isTrigger = true;
		var torch = Make("Torch", "Element");
		torch.AddComponent<Light>();
		var flicker = torch.AddComponent<TorchScript>();
		flicker.minBrightness = 0.5f;
		flicker.maxBrightness = 1.5f;
		flicker.flickerSpeed = 0.1f;
		var monster = Character("Monster", CharacterType.ENEMY1, 50, 10, hit, death);
		// This sets the drops and the chance on the template, so every clone of the monster
		// carries them.
		monster.GetComponent<CharacterScript>().drops = new[] { pickup.ToPrefab() };
		monster.GetComponent<CharacterScript>().dropChance = 25;

		// The tests find GameManager through the MainCamera tag.
		var camera = Make("Main Camera", "MainCamera", new Vector3(0, 3, -10));
		var manager = camera.AddComponent<GameManager>();
		manager.camera = camera.AddComponent<CameraScript>();
		manager.camera.fadeSpeed = 0.02f;
		manager.camera.blackScreen = Make("BlackScreen").AddComponent<Image>();
		// The black screen starts fully opaque, at alpha 1.
		manager.camera.blackScreen.color = new Color(0, 0, 0, 1);
		manager.enemies = new[] { monster.ToPrefab() };
		manager.elements = new[] { torch.ToPrefab() };
		manager.playerSpawnPosition = Make("PlayerSpawn", at: new Vector3(-4, 0, 0)).transform;
		manager.enemySpawnPosition1 = Make("EnemySpawn1", at: new Vector3(2, 0, 2)).transform;
		manager.enemySpawnPosition2 = Make("EnemySpawn2", at: new Vector3(2, 0, -2)).transform;
		manager.elementSpawnPosition = Make("ElementSpawn", at: new Vector3(0, 0, 4)).transform;
		manager.roomsToWin = 5;
		manager.roomsClearedText = Make("RoomsClearedText").AddComponent<Text>();
		manager.roomsClearedText.text = "Rooms Cleared: 0";
		manager.remainingEnemiesText = Make("RemainingEnemiesText");
		manager.remainingEnemiesText.AddComponent<Text>().text = "Monsters remain!";
		manager.remainingEnemiesText.SetActive(false);

		var player = Character("Player", CharacterType.HUMAN, 100, 25, hit, death);
		player.GetComponent<CharacterScript>().name = Make("Name", at: new Vector3(0, 2, 0), parent: player).AddComponent<Text>();
		// The trigger is 10 deep along z, so the door is reached at any z near the floor. Along x
		// the half-widths add to (1 + 1) / 2 = 1, so a player at x 5.1 overlaps the door at 6.
		var door = Make("Door", at: new Vector3(6, 0, 0));
		door.AddComponent<DoorScript>();
		var doorway = door.AddComponent<Collider>();
		doorway.isTrigger = true;
		doorway.size = new Vector3(1, 2, 10);
	}

	static GameObject Particle(string name, float expireTime)
	{
		var particle = Make(name);
		// The hit particle gets 0.5 and the death particle gets 1.
		particle.AddComponent<ExpireScript>().expireTime = expireTime;
		return particle.ToPrefab();
	}

	// The player and the monster: a body with a turning sprite, the attack hitbox in front of the
	// sprite, and health bars.
	static GameObject Character(string tag, CharacterType type, float health, int damage, GameObject hit, GameObject death)
	{
		// The type decides the walk speeds and whether the hitbox hurts monsters or the player.
		var human = type == CharacterType.HUMAN;
		var body = Make(tag, tag);
		body.AddComponent<Rigidbody>();
		body.AddComponent<Collider>().size = new Vector3(1, 2, 1);
		var c = body.AddComponent<CharacterScript>();
		c.source = body.AddComponent<AudioSource>();
		c.playerControlled = type;
		// The chained assignment starts health equal to maxHealth.
		c.characterHealth = c.maxHealth = health;
		c.horizontalWalkSpeed = human ? 4 : 1.5f;
		c.verticalWalkSpeed = human ? 3 : 1;
		c.flipSpeed = 18;
		c.attackStartUpTime = 0.1f;
		c.attackActiveTime = 0.2f;
		c.attackRecoveryTime = 0.3f;
		c.stunTime = 1;
		c.characterSprite = Make("Sprite", parent: body);
		c.characterSprite.AddComponent<Animator>();
		// The hitbox sits 0.75 in front of the sprite. When the sprite turns 180 about y, the
		// stub's rotation gives 0.75 × cos 180° = -0.75, which puts it behind the body's x.
		c.attackHitbox = Make("AttackHitbox", at: new Vector3(0.75f, 0, 0), parent: c.characterSprite);
		var reach = c.attackHitbox.AddComponent<Collider>();
		reach.isTrigger = true;
		// Together with the 0.75 offset, the 1.5 width spans from the body's centre to 1.5 ahead
		// of it.
		reach.size = new Vector3(1.5f, 2, 1);
		var attack = c.attackHitbox.AddComponent<AttackHitboxScript>();
		attack.playerOwned = human;
		attack.attackDamage = damage;
		// The hitbox stays off until an attack turns it on.
		c.attackHitbox.SetActive(false);
		// Both bars share one spot so that they stack.
		c.healthBarFull = Make("HealthBarFull", at: new Vector3(0, 2.5f, 0), parent: body).AddComponent<Image>();
		c.healthBarHurt = Make("HealthBarHurt", at: new Vector3(0, 2.5f, 0), parent: body).AddComponent<Image>();
		c.hitParticle = hit;
		c.deathParticle = death;
		c.attack = Clip("attack");
		c.hit = Clip("hit");
		c.healthPickup = Clip("healthPickup");
		c.deathTune = Clip("deathTune");
		return body;
	}
}
