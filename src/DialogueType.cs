/// <summary>
/// Dialog table "talker" values: 1 the story role (with its animation), 2 the player, 3 the role
/// without animation.
/// </summary>
public enum DialogueType
{
    npc = 1,
    player = 2
}
