/*
 * A graphic that draws no mesh. As a MaskableGraphic it can still be a raycast target, so it
 * catches clicks over an invisible area.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace UnityEngine.UI
{
    /// <summary>
    /// 空白的Graphic，用做射线检测的填充
    /// </summary>
    public class Empty4Raycast : MaskableGraphic
    {
        protected Empty4Raycast()
        {
            useLegacyMeshGeneration = false;
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
        }
    }
}
