/*
 * Runs the start menu. Any key swaps the title screen for name entry, and Return with a non-empty
 * name loads the game scene. DontDestroyOnLoad keeps this object and its playerName alive after
 * the scene changes. F12 wipes saved records.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class StartMenuScript : MonoBehaviour {
	
	public GameObject titleScreen;
	public GameObject nameEntryScreen;
	
	public EventSystem eventSystem;
	
	public string playerName;
	
	public InputField inputField;
	public Text leaderboardText;
	
	private AudioSource source;
	
	public AudioClip menuSelect;
	public AudioClip startSound;
	
	private float exitTimer;
	
	
	// Use this for initialization
	void Start () {
	source = GetComponent<AudioSource>();
	DontDestroyOnLoad(gameObject);
	
	titleScreen.SetActive(true);
	nameEntryScreen.SetActive(false);	
	
	int highScore = PlayerPrefs.GetInt("HighScore");
	
	// GetInt returns 0 when no score is saved, so a missing record and a zero score both leave the
	// text blank.
	if(highScore != 0)
		leaderboardText.text = "Best Run: " + PlayerPrefs.GetString("HighScoreName") + ": " + highScore.ToString();
	else
		leaderboardText.text = string.Empty;
	
	source.PlayOneShot(startSound);
	
	}
	
	// Update is called once per frame
	void Update () {
	
	exitTimer += Time.deltaTime;
	
	// The three-second timer stops an early Escape press from quitting, and quitting works only
	// while level 0 is loaded.
	if(Input.GetKeyDown(KeyCode.Escape) && exitTimer > 3.0f && Application.loadedLevel == 0)
		Application.Quit();
	
	if (titleScreen != null)
	{
	
		if(Input.anyKeyDown && titleScreen.activeSelf)
		{
			titleScreen.SetActive(false);
			nameEntryScreen.SetActive(true);
			// Selecting the field and sending it a click focuses it, so the name can be typed
			// without a mouse.
			EventSystem.current.SetSelectedGameObject(inputField.gameObject, null);
			inputField.OnPointerClick(new PointerEventData(EventSystem.current));
			source.PlayOneShot(menuSelect);
		}
		
		if(Input.GetKeyDown(KeyCode.Return) && nameEntryScreen.activeSelf && inputField.text.Length > 0)
		{
			playerName = inputField.text;
			source.PlayOneShot(menuSelect);
			Application.LoadLevel("game");
		}
		
	}
	
	if(Input.GetKeyDown(KeyCode.F12))
	{
		// Removes every PlayerPrefs key, not just the high score and its name.
		PlayerPrefs.DeleteAll();
		leaderboardText.text = "Game Records Cleared!";
	}
	
	}
}
