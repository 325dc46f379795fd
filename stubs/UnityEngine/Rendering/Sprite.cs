// Stand-in of the Unity engine: UnityEngine.Sprite. Its geometry (rect, pivot, bounds) is computed
// for real from the texture area it covers. A placeholder sprite (made by Resources for missing art)
// covers a whole blank placeholder texture of 100 by 100 pixels at 100 pixels per unit: one unit
// square, pivot in the middle.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Sprite() : this(new Texture2D(), new Rect(0f, 0f, Texture.PlaceholderSize, Texture.PlaceholderSize), new Vector2(0.5f, 0.5f), 100f) { }

        private Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            name = "";
            this.texture = texture;
            this.rect = rect;
            this.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            this.pixelsPerUnit = pixelsPerUnit;
        }

        /// <summary>A sprite covering rect (in pixels) of the texture; pivot is relative to rect, (0.5, 0.5) its centre.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite(texture, rect, pivot, pixelsPerUnit);
        }

        public Texture2D texture { get; private set; }

        /// <summary>The area of the texture the sprite covers, in pixels.</summary>
        public Rect rect { get; private set; }

        /// <summary>The area in the texture it was packed into; a sprite here is never packed, so it is rect.</summary>
        public Rect textureRect { get { return rect; } }

        /// <summary>The pivot in pixels from the bottom-left corner of rect.</summary>
        public Vector2 pivot { get; private set; }

        public float pixelsPerUnit { get; private set; }

        /// <summary>The box in the sprite's own space, in units, around the pivot; 0.2 deep as in Unity.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f);
                Vector3 center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
