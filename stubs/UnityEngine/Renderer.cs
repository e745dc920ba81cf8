// Stand-in for Unity's Renderer: keeps its materials and enabled flag; nothing is drawn. As in
// Unity, the first read of material(s) gives this renderer its own copies.
namespace UnityEngine
{
    public partial class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        bool m_Instanced;

        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set { m_Materials = (Material[])value.Clone(); m_Instanced = false; } }

        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                    for (int i = 0; i < m_Materials.Length; i++)
                        if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]);
                m_Instanced = true;
                return (Material[])m_Materials.Clone();
            }
            set => sharedMaterials = value;
        }

        public Material material
        {
            get => materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
    }
}
