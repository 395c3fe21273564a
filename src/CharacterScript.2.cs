using UnityEngine;

/// <summary>
/// Picks which kind of character a CharacterScript drives.
/// </summary>
public enum CharacterType	{ PLAYER, ENEMY1, ENEMY2 };
public enum Direction	{ RIGHT, LEFT };
