// Stand-in for Unity's Light: keeps the settings scripts set; lights nothing.
namespace UnityEngine
{
    public partial class Light : Behaviour
    {
        public float intensity = 1f;
    }
}
