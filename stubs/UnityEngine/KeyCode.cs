// Stand-in for Unity's KeyCode: the keys the project reads, with Unity's values.
namespace UnityEngine
{
    public enum KeyCode
    {
        Return = 13
    }
}
