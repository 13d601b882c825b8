// Stand-in for Unity's UnityEngine.Rendering.SortingGroup: only the members this game calls (the values
// are kept; nothing is drawn).
namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        [SerializeField] internal int m_SortingOrder;
        [SerializeField] internal string m_SortingLayerName = "Default";

        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
    }
}
