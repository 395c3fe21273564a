/*
 * Declares the character kinds (one human, two enemy) and the two facing directions.
 */
using UnityEngine;

public enum CharacterType	{ HUMAN, ENEMY1, ENEMY2 };
public enum Direction	{ RIGHT, LEFT };
