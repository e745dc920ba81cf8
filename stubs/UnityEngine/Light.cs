// Stand-in for Unity's Light: keeps the settings scripts set; lights nothing.
namespace UnityEngine
{
    public partial class Light : Behaviour
    {
        [field: SerializeField] public float intensity { get; set; } = 1f;
    }
}
