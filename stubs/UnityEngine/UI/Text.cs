// Stand-in of the Unity engine: UnityEngine.UI.Text (a label on a canvas). It keeps what it is given;
// nothing is laid out or drawn.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Text : MonoBehaviour
    {
        private static Material sDefaultMaterial;
        private Material mMaterial;

        public string text { get; set; } = "";

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;

        public Color color { get; set; } = Color.white;

        /// <summary>The material set, or else the shared default UI material (never copied, as in Unity).</summary>
        public Material material
        {
            get
            {
                if (mMaterial != null) return mMaterial;
                if (sDefaultMaterial == null) sDefaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
                return sDefaultMaterial;
            }
            set { mMaterial = value; }
        }
    }
}
