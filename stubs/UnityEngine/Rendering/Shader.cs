// Stand-in of the Unity engine: UnityEngine.Shader. Find hands out one shader object per name; the
// global values are kept per property name. Nothing is compiled or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, float> sGlobalFloats = new Dictionary<string, float>();

        private Shader() { name = ""; }

        public static Shader Find(string name)
        {
            Shader shader;
            if (!sShaders.TryGetValue(name, out shader))
            {
                shader = new Shader { name = name };
                sShaders[name] = shader;
            }
            return shader;
        }

        public static void SetGlobalFloat(string name, float value) { sGlobalFloats[name] = value; }

        public static float GetGlobalFloat(string name)
        {
            float value;
            return sGlobalFloats.TryGetValue(name, out value) ? value : 0f;
        }
    }
}
