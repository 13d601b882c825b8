// Stand-in for the channel SDK's native side: the game data the SDK would be sent. Nothing reads it,
// so it holds no members.
public class U8ExtraGameData
{
}
