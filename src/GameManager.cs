using UnityEngine;
using UnityEngine.UI;
using System.Collections;

//The game manager which handles room clearing logic and other stuff.
public class GameManager : MonoBehaviour
{
	public CameraScript camera;

    public GameObject baseRoom;
    public GameObject[] enemies;
    public GameObject[] elements;

    public Transform playerSpawnPosition;
    public Transform enemySpawnPosition1;
    public Transform enemySpawnPosition2;
    public Transform elementSpawnPosition;
    private GameObject player;

    public int roomsCleared;
    public int roomsToWin;
    public Text roomsClearedText;

    private bool isLoading;

    public GameObject remainingEnemiesText;

    // Use this for initialization
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        // The player is placed at the spawn point before the first room is built.
        player.transform.position = playerSpawnPosition.position;

        GenerateRoom();

        camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraScript>();
        camera.ToggleScreenFade();
    }

    void Update()
    {
        //Goes back to title screen on esc.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Destroy(GameObject.FindGameObjectWithTag("Menu"));
            Application.LoadLevel(0);
        }
    }

    //Called by door script if conditions are true.
    public void ClearRoom()
    {
        if (!isLoading) roomsCleared++;
        // The label is one behind the counter: after the first door, roomsCleared is 1 and the
        // label shows 0.
        roomsClearedText.text = "Rooms Cleared: " + (roomsCleared - 1);
            
        // Once roomsCleared reaches roomsToWin, no further room is loaded.
        if (roomsCleared >= roomsToWin) 
    	{
    	}
        //Change to the next room if the loading screen isn't active.
       	else if (!isLoading) 
       	{
            StartCoroutine(ChangeRoom());
      	}
    }

    private IEnumerator ChangeRoom()
    {
        isLoading = true;

        //Prevent player from moving for changing scenes.
        player.GetComponent<CharacterScript>().canMove = false;

        camera.ToggleScreenFade();
        // The old room is torn down and rebuilt only after this 2-second wait, while the screen is
        // fading to black.
        yield return new WaitForSeconds(2);

       //Destroy current enemies.
        GameObject[] oldEnemies = GameObject.FindGameObjectsWithTag("Monster");
        foreach (GameObject g in oldEnemies)
        {
            Destroy(g);
        }

        //Destroy old health pickups.
        GameObject[] healthPickups = GameObject.FindGameObjectsWithTag("HealthPickup");
        foreach (GameObject h in healthPickups)
        {
        	Destroy(h);
        }

        // Only one object tagged Element is removed; GenerateRoom places one per room.
        GameObject oldElement = GameObject.FindGameObjectWithTag("Element");
        Destroy(oldElement);

        //Actually generate the next room and move player to starting position.
        GenerateRoom();
        player.transform.position = playerSpawnPosition.position;

        camera.ToggleScreenFade();
        yield return new WaitForSeconds(2);

        player.GetComponent<CharacterScript>().canMove = true;
        isLoading = false;
    }

    private void GenerateRoom()
    {
        //Calculate number of enemies. Increases by two every room cleared.
        for (int a = 0; a < roomsCleared; a++)
        {
            Instantiate(enemies[Random.Range(0, enemies.Length)], enemySpawnPosition1.position + new Vector3(Random.Range(-2f, 2f), 0, 
            	Random.Range(-2f, 2f)), Quaternion.identity);
            Instantiate(enemies[Random.Range(0, enemies.Length)], enemySpawnPosition2.position + new Vector3(Random.Range(-2f, 2f), 0,
                Random.Range(-2f, 2f)), Quaternion.identity);
        }
        Instantiate(elements[Random.Range(0, elements.Length)], elementSpawnPosition.position, Quaternion.identity);
    }

    //Notifies player that monster are still alive!
    public void RemainingEnemies()
    {
        StartCoroutine(RemainingEnemyWarning());
    }

    private IEnumerator RemainingEnemyWarning()
    {
        // Each call hides the text after its own 3 seconds, even if another warning is still
        // running.
        remainingEnemiesText.SetActive(true);
        yield return new WaitForSeconds(3);
        remainingEnemiesText.SetActive(false);
    }
}
