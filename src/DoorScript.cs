using UnityEngine;

//Script that activates the ClearRoom method on GameManager.
public class DoorScript : MonoBehaviour
{
    private GameManager gameManager;

    private void Start()
    {
        gameManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<GameManager>();
    }

    /// <summary>
    /// Clears the room only when the player enters and no object tagged Monster remains; while
    /// monsters remain, the player is warned instead.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        //Only clear room if the player has crossed to the door, and there are no monsters remaining.
        if (other.tag == "Player" && GameObject.FindGameObjectsWithTag("Monster").Length == 0) gameManager.ClearRoom();
        else if (other.tag == "Player") gameManager.RemainingEnemies();
    }
}
