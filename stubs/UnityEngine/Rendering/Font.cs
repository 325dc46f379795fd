// Stand-in of the Unity engine: UnityEngine.Font (a font asset; no glyphs are read or drawn).
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font() { name = ""; }
    }
}
