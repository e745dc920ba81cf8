// Stand-in for Unity's Shader: a name only, so that materials can be made.
namespace UnityEngine
{
    public sealed partial class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }
}
