// Stand-in for Unity's Material: keeps the colours, floats and textures set on it by property
// name; `new Material(source)` copies them.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Material : Object
    {
        readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.m_Properties) m_Properties[p.Key] = p.Value;
        }

        public Shader shader { get; set; }
        public Color color { get => Get<Color>("_Color"); set => SetColor("_Color", value); }

        T Get<T>(string name) => m_Properties.TryGetValue(name, out object v) ? (T)v : default;
        public void SetColor(string name, Color value) => m_Properties[name] = value;
        public void SetFloat(string name, float value) => m_Properties[name] = value;
        public void SetTexture(string name, Texture value) => m_Properties[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name);
    }
}
