// Stand-in for Unity's LineRenderer: keeps its positions; draws nothing.
namespace UnityEngine
{
    public partial class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get => m_Positions.Length;
            set => System.Array.Resize(ref m_Positions, value);
        }

        public void SetPositions(Vector3[] positions) => System.Array.Copy(positions, m_Positions, Mathf.Min(positions.Length, m_Positions.Length));
        public Vector3 GetPosition(int index) => m_Positions[index];
    }
}
