// Stand-in of the Unity engine: UnityEngine.GUI, GUILayout and GUILayoutUtility (the immediate-mode
// debug GUI). Nothing is drawn and nothing is ever pressed; scroll views stay where they are.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
    }

    public static class GUILayout
    {
        public static bool Button(string text) { return false; }

        public static void BeginHorizontal() { }

        public static void EndHorizontal() { }

        public static void BeginVertical() { }

        public static void EndVertical() { }

        public static Vector2 BeginScrollView(Vector2 scrollPosition) { return scrollPosition; }

        public static void EndScrollView() { }
    }

    public static class GUILayoutUtility
    {
        /// <summary>The rectangle of the last control laid out; nothing is laid out here, so it is empty.</summary>
        public static Rect GetLastRect() { return new Rect(0f, 0f, 0f, 0f); }
    }
}
