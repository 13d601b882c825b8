/*
 * Serializable pairing of a scene object with a level number.
 */
using UnityEngine;

[System.Serializable]
public class LevelShow
{
	public GameObject target;
	public int level;
}
