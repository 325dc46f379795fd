// Stand-in of the Unity engine: UnityEngine.SpriteRenderer. Its bounds are the sprite's bounds
// carried to world space; it starts with the shared default sprite material, as in Unity.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        private static Material sDefaultMaterial;

        public SpriteRenderer()
        {
            if (sDefaultMaterial == null) sDefaultMaterial = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
            sharedMaterial = sDefaultMaterial;
        }

        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        public bool flipX { get; set; }

        public bool flipY { get; set; }

        internal override Bounds? LocalBounds()
        {
            if (sprite == null) return null;
            Bounds b = sprite.bounds;
            Vector3 c = b.center;
            b.center = new Vector3(flipX ? -c.x : c.x, flipY ? -c.y : c.y, c.z);
            return b;
        }
    }
}
