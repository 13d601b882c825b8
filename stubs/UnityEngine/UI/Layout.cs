// Stand-in for Unity's UnityEngine.UI.HorizontalLayoutGroup: only what this game uses (the type, as a
// base class). There is no layout pass here, so children keep the positions they are given.
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : MonoBehaviour { }
}
