// Stand-in for Unity's UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, Text, VertexHelper):
// only the members this game calls. Nothing is drawn; the state is kept, and every Graphic is listed
// for EventSystem.RaycastAll.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>No mesh is built here; the helper only takes Clear from OnPopulateMesh overrides.</summary>
    public class VertexHelper
    {
        public void Clear() { }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        static readonly List<Graphic> s_All = new List<Graphic>();
        static Material s_DefaultMaterial;
        static Graphic() { Engine.Resetting += () => { s_All.Clear(); s_DefaultMaterial = null; }; }

        protected Graphic() { s_All.Add(this); }

        /// <summary>Graphics not destroyed, in creation order.</summary>
        internal static Graphic[] All() { s_All.RemoveAll(g => g == null); return s_All.ToArray(); }

        [SerializeField] internal Color m_Color = Color.white;
        [SerializeField] internal Material m_Material;
        [SerializeField] internal bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        /// <summary>The material set on it, else the shared default UI material.</summary>
        public virtual Material material
        {
            get
            {
                if (m_Material != null) return m_Material;
                if (s_DefaultMaterial == null) s_DefaultMaterial = Material.Blank("Default UI Material");
                return s_DefaultMaterial;
            }
            set { m_Material = value; }
        }

        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        protected bool useLegacyMeshGeneration { get; set; }

        /// <summary>Sizes the rect to the content's pixel size; blank sprites and fonts have none.</summary>
        public virtual void SetNativeSize() { }

        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] internal Sprite m_Sprite;
        [SerializeField] internal float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        /// <summary>Clamped to [0, 1].</summary>
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Math.Clamp(value, 0f, 1f); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] internal string m_Text = "";
        [SerializeField] internal Font m_Font;
        [SerializeField] internal int m_FontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } }
    }

}
