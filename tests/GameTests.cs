// The jobs, played through the scenes of example/ with the same commands a player types. One class,
// as the stand-in's state is shared.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Every test begins with Play.Start or StartGame, which clears objects, axes and the scene left by
/// an earlier test.
/// </summary>
public class GameTests
{
	static void Run(params string[] lines)
	{
		foreach (var line in lines) Play.Command(line);
	}

	/// <summary>
	/// Destroyed objects leave GameObject.all, so this gives null for them as well as for names
	/// never made.
	/// </summary>
	static GameObject Named(string name) => GameObject.all.FirstOrDefault(g => g.name == name);
	static int Count(string tag) => GameObject.FindGameObjectsWithTag(tag).Length;
	/// <summary>
	/// These look the object up on each use, because every scene load replaces the objects.
	/// </summary>
	static CharacterScript Player => GameObject.FindGameObjectWithTag("Player").GetComponent<CharacterScript>();
	static GameManager Manager => GameObject.FindGameObjectWithTag("MainCamera").GetComponent<GameManager>();
	static float Alpha => Manager.camera.blackScreen.color.a;
	static string Leaderboard => Named("LeaderboardText").GetComponent<Text>().text;

	static void StartGame()
	{
		Play.Start();
		// Space opens name entry, Return starts level 1, and the last two frames build the game
		// scene and run its Start calls.
		Run("press Space", "type Bob", "press Return", "wait 0.04");
	}

	// From the spawn, 10 units along x, into the door.
	static void WalkToDoor() => Run("hold Horizontal 1", "wait 2.6", "hold Horizontal 0");

	// A monster placed as GameManager places them.
	static CharacterScript Spawn(float x) =>
		((GameObject)Object.Instantiate(Manager.enemies[0], new Vector3(x, 0, 0), Quaternion.identity)).GetComponent<CharacterScript>();

	[Fact]
	public void TitleShowsBestRunAndStartsWithTypedName()
	{
		// PlayerPrefs writes its file at once, so these values outlive the test.
		PlayerPrefs.SetInt("HighScore", 3);
		PlayerPrefs.SetString("HighScoreName", "Ann");
		Play.Start();
		Assert.Equal("Best Run: Ann: 3", Leaderboard);
		Run("press Space");
		Assert.True(Named("NameEntryScreen").activeSelf);
		Assert.False(Named("TitleScreen").activeSelf);
		// Return before any name is typed leaves the title loaded.
		Run("press Return", "wait 0.1");
		Assert.Equal(0, Application.loadedLevel);
		Run("type Bob", "press Return", "wait 0.04");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal("Bob", Named("Name").GetComponent<Text>().text);
	}

	[Fact]
	public void F12ClearsRecordsAndEscapeQuitsAfterThreeSeconds()
	{
		PlayerPrefs.SetInt("HighScore", 3);
		Play.Start();
		Run("press F12");
		Assert.Equal("Game Records Cleared!", Leaderboard);
		Play.Start();
		Assert.Equal("", Leaderboard);
		// 2.5 seconds is not enough for Escape to quit; after 0.5 more, making 3, it is.
		Run("wait 2.5", "press Escape");
		Assert.False(Play.quit);
		Run("wait 0.5", "press Escape");
		Assert.True(Play.quit);
	}

	[Fact]
	public void GameStartsAtSpawnInAnEmptyRoomFadingIn()
	{
		StartGame();
		Assert.Equal(Manager.playerSpawnPosition.position.x, Player.transform.position.x);
		Assert.Equal(0, Count("Monster"));
		Assert.Equal(1, Count("Element"));
		Assert.InRange(Alpha, 0.9f, 0.99f);
		Run("wait 2");
		Assert.Equal(0, Alpha);
	}

	[Fact]
	public void WalkingMovesTurnsTheSpriteAndTheCameraFollowsAlongX()
	{
		StartGame();
		// At speeds 4 and 3 for one second, x goes from -4 to 0 and z from 0 to 3.
		Run("hold Horizontal 1", "hold Vertical 1", "wait 1");
		var at = Player.transform.position;
		Assert.InRange(at.x, -0.1f, 0.1f);
		Assert.InRange(at.z, 2.9f, 3.1f);
		Assert.Equal(new Vector3(at.x, 3, -10), Manager.transform.position);
		Run("hold Horizontal -1", "hold Vertical 0", "wait 0.3");
		Assert.Equal(at.z, Player.transform.position.z);
		Assert.Equal(180, Player.characterSprite.transform.rotation.eulerAngles.y);
		Assert.True(Player.attackHitbox.transform.position.x < Player.transform.position.x);
		// A turn speed that does not divide 180 passes 0 and stops there.
		Player.flipSpeed = 40;
		Run("hold Horizontal 1", "wait 0.3");
		Assert.Equal(0, Player.characterSprite.transform.rotation.eulerAngles.y);
	}

	[Fact]
	public void AttackHurtsKnocksBackAndKillsMonstersThatDropHealth()
	{
		StartGame();
		// The player at -4 faces +x, so the hitbox spans -4 to -2.5 and overlaps both monsters at
		// -3.
		var hurt = Spawn(-3);
		var dying = Spawn(-3);
		dying.characterHealth = 25;
		dying.dropChance = 100;
		// One frame lets the new monsters run Start before the attack.
		Run("wait 0.02", "press K");
		Assert.False(Player.attackHitbox.activeSelf);
		Assert.False(Player.canMove);
		Run("wait 0.1");
		Assert.True(Player.attackHitbox.activeSelf);
		Run("wait 0.04");
		// Damage 25 takes 50 to 25, which is a fill of 25 / 50 = 0.5, and takes 25 to 0 for the
		// dying monster.
		Assert.Equal(25, hurt.characterHealth);
		Assert.Equal(0.5f, hurt.healthBarFull.fillAmount);
		Assert.False(hurt.canMove);
		Assert.True(hurt.transform.position.y > 0);
		Assert.True(dying == null);
		Assert.NotNull(Named("HitParticle(Clone)"));
		Assert.NotNull(Named("DeathParticle(Clone)"));
		Run("wait 0.5");
		Assert.False(Player.attackHitbox.activeSelf);

		Run("wait 1");
		Player.characterHealth = 50;
		Run("hold Horizontal 1", "wait 0.5", "hold Horizontal 0");
		// The pickup heals 25: from 50 to 75, which is 0.75 of a maximum of 100.
		Assert.Equal(75, Player.characterHealth);
		Assert.Equal(0.75f, Player.healthBarFull.fillAmount);
		Assert.Equal(0, Count("HealthPickup"));
	}

	[Fact]
	public void MonstersChaseAndTheirHitboxesHurtOnlyThePlayer()
	{
		StartGame();
		// Monsters at -5 are behind the player's hitbox. Two hits of 10 take the player from 100
		// to 80.
		var behind = new[] { Spawn(-5), Spawn(-5) };
		var far = Spawn(2);
		Run("wait 0.02", "press K", "wait 0.2");
		Assert.Equal(80, Player.characterHealth);
		Assert.All(behind, m => Assert.Equal(50, m.characterHealth));
		Assert.True(far.transform.position.x < 2);
	}

	[Fact]
	public void ClearedRoomIsRebuiltWithMoreMonsters()
	{
		StartGame();
		// A pickup placed in the room checks that the rebuild removes it.
		Object.Instantiate(Manager.enemies[0].GetComponent<CharacterScript>().drops[0], new Vector3(0, 0, -3), Quaternion.identity);
		var element = GameObject.FindGameObjectWithTag("Element");
		WalkToDoor();
		Run("wait 0.1");
		Assert.Equal(1, Manager.roomsCleared);
		Assert.Equal("Rooms Cleared: 0", Manager.roomsClearedText.text);
		Assert.True(Alpha > 0);
		Run("wait 2");
		Assert.Equal(2, Count("Monster"));
		Assert.Equal(0, Count("HealthPickup"));
		Assert.True(element == null);
		Assert.Equal(1, Count("Element"));
		Assert.Equal(-4, Player.transform.position.x);
		Run("wait 2.1");
		Assert.Equal(0, Alpha);
		Run("wait 10", "hold Horizontal 1", "wait 0.5");
		Assert.Equal(0, Alpha);
		Assert.True(Player.transform.position.x > -4);
	}

	[Fact]
	public void DoorWithMonstersLeftWarnsAndClearsNothing()
	{
		StartGame();
		Spawn(-6);
		WalkToDoor();
		Assert.Equal(0, Manager.roomsCleared);
		Assert.True(Manager.remainingEnemiesText.activeSelf);
		Run("wait 3");
		Assert.False(Manager.remainingEnemiesText.activeSelf);
	}

	[Fact]
	public void NoRoomIsBuiltOnceRoomsToWinIsReached()
	{
		StartGame();
		// Setting this on the live manager takes effect without reloading the scene.
		Manager.roomsToWin = 1;
		WalkToDoor();
		Run("wait 2.1");
		Assert.Equal(1, Manager.roomsCleared);
		Assert.Equal(0, Count("Monster"));
		Assert.True(Player.transform.position.x > 4);
	}

	[Fact]
	public void PlayerDeathFadesSavesTheBestRunAndReturnsToTitle()
	{
		PlayerPrefs.DeleteAll();
		var output = new StringWriter();
		// PlayOneShot prints "sound: " plus the clip name, so capturing the console shows which
		// clips were played.
		System.Console.SetOut(output);
		StartGame();
		Run("wait 2");
		// The run's rooms cleared, 2, is what gets saved as HighScore.
		Manager.roomsCleared = 2;
		Player.characterHealth = 10;
		Spawn(-5);
		Run("wait 0.02", "press K", "wait 0.2");
		Assert.True(Alpha > 0);
		Assert.Contains("sound: deathTune", output.ToString());
		Assert.Equal(2, PlayerPrefs.GetInt("HighScore"));
		Run("wait 2.5");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(1, Alpha);
		Run("wait 0.6");
		Assert.Equal(0, Application.loadedLevel);
		Assert.Equal("Best Run: Bob: 2", Leaderboard);
	}

	[Fact]
	public void EscapeInTheGameGoesBackToTheTitle()
	{
		StartGame();
		Run("press Escape", "wait 0.04");
		Assert.Equal(0, Application.loadedLevel);
		Assert.True(Named("TitleScreen").activeSelf);
		Assert.False(Play.quit);
		Run("press Space", "type Cat", "press Return", "wait 0.04");
		Assert.Equal("Cat", Named("Name").GetComponent<Text>().text);
	}

	[Fact]
	public void TorchesFlickerAndParticlesExpire()
	{
		StartGame();
		var light = GameObject.FindGameObjectWithTag("Element").GetComponent<Light>();
		var seen = Enumerable.Range(0, 5).Select(_ => { Run("wait 0.1"); return light.intensity; }).ToArray();
		Assert.All(seen, i => Assert.InRange(i, 0.5f, 1.5f));
		Assert.True(seen.Distinct().Count() > 1);
		var particle = Object.Instantiate(Player.hitParticle, Vector3.zero, Quaternion.identity);
		// Expire time 0.5 is 25 frames. After 24 frames the clone remains; after 27 frames it is
		// gone.
		Run("wait 0.48");
		Assert.False(particle == null);
		Run("wait 0.06");
		Assert.True(particle == null);
	}
}
