// Stand-in of the Unity engine: UnityEngine.Material. It keeps the value given to each property name
// and hands it back; nothing is drawn with it. A property never given reads as 0 (a colour: clear),
// except the main colour "_Color", which starts white as in the default shaders.
using System.Collections.Immutable;

namespace UnityEngine
{
    public class Material : Object
    {
        // Immutable, so that a copy made by Object.Instantiate never shares changes with its original.
        private ImmutableDictionary<string, object> mProperties = ImmutableDictionary<string, object>.Empty;

        internal Material() { name = ""; }

        public Material(Shader shader)
        {
            name = "";
            this.shader = shader;
        }

        /// <summary>A copy of the source: its shader, name, render queue and property values.</summary>
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            mProperties = source.mProperties;
        }

        public Shader shader { get; set; }

        public int renderQueue { get; set; } = 2000;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public bool HasProperty(string name) { return mProperties.ContainsKey(name) || name == "_Color"; }

        public void SetFloat(string name, float value) { mProperties = mProperties.SetItem(name, value); }

        public float GetFloat(string name) { return Get(name, 0f); }

        public void SetColor(string name, Color value) { mProperties = mProperties.SetItem(name, value); }

        public Color GetColor(string name) { return Get(name, name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f)); }

        public void SetTexture(string name, Texture value) { mProperties = mProperties.SetItem(name, value); }

        public Texture GetTexture(string name) { return Get<Texture>(name, null); }

        public void SetMatrix(string name, Matrix4x4 value) { mProperties = mProperties.SetItem(name, value); }

        public Matrix4x4 GetMatrix(string name) { return Get(name, Matrix4x4.identity); }

        private T Get<T>(string name, T fallback)
        {
            object value;
            return mProperties.TryGetValue(name, out value) && value is T ? (T)value : fallback;
        }
    }
}
