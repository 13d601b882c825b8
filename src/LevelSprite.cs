/*
 * Serializable lists of sprite renderers and sprites tied to one kitchen id.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelSprite
{
	public int kitchenId;
	public List<SpriteRenderer> targets;
	public List<Sprite> sprites;
}
