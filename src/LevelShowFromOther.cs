/*
 * Serializable link from a kitchen id and level to several objects.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelShowFromOther
{
	public int kitchenId;
	public int level;
	public List<GameObject> targets;
}
