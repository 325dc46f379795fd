using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Bitmap text box: lays its Text out into its mesh with the glyph metrics of its CCFont, one quad
/// per visible character. The box is Width wide (local units); with WordWrap the text breaks at
/// spaces to stay inside it. Alignment places each line inside the box, the anchors place the box
/// around the object's origin. Every setter lays the text out again at once, so callers can read
/// mesh.bounds (or the renderer's bounds) right after changing something.
/// Without a font of its own the text uses the font that BitmapManager gives for its material.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class CCText : MonoBehaviour
{
    public enum AlignmentMode { Left, Center, Right, Justify }

    public enum HorizontalAnchorMode { Left, Center, Right }

    public enum VerticalAnchorMode { Top, Middle, Bottom }

    private const int TAB_SIZE = 4;

    [SerializeField] private string text = "";
    [SerializeField] private CCFont font;
    [SerializeField] private float width = 10f;
    [SerializeField] private bool wordWrap = true;
    [SerializeField] private float lineHeight = 1f;
    [SerializeField] private AlignmentMode alignment = AlignmentMode.Left;
    [SerializeField] private HorizontalAnchorMode horizontalAnchor = HorizontalAnchorMode.Left;
    [SerializeField] private VerticalAnchorMode verticalAnchor = VerticalAnchorMode.Top;
    [SerializeField] private Color color = Color.white;
    [SerializeField] private Vector3 offset = Vector3.zero;

    private Mesh mMesh;
    private int mLineCount;
    private CCFont mLaidOutFont;

    private struct Line
    {
        public string chars;
        public bool endsParagraph;
    }

    //===================================================================================
    // PROPERTIES
    //===================================================================================
    public string Text
    {
        get { return text; }
        set { text = value ?? ""; Refresh(); }
    }

    /// <summary>The font set on this text; null means the font of the material.</summary>
    public CCFont Font
    {
        get { return font; }
        set { font = value; Refresh(); }
    }

    /// <summary>Width of the text box in local units; 0 or less (or infinite) means no box to wrap at.</summary>
    public float Width
    {
        get { return width; }
        set { width = value; Refresh(); }
    }

    public bool WordWrap
    {
        get { return wordWrap; }
        set { wordWrap = value; Refresh(); }
    }

    /// <summary>Line spacing as a factor of the font's line height.</summary>
    public float LineHeight
    {
        get { return lineHeight; }
        set { lineHeight = value; Refresh(); }
    }

    public AlignmentMode Alignment
    {
        get { return alignment; }
        set { alignment = value; Refresh(); }
    }

    public HorizontalAnchorMode HorizontalAnchor
    {
        get { return horizontalAnchor; }
        set { horizontalAnchor = value; Refresh(); }
    }

    public VerticalAnchorMode VerticalAnchor
    {
        get { return verticalAnchor; }
        set { verticalAnchor = value; Refresh(); }
    }

    /// <summary>Vertex color of every glyph.</summary>
    public Color Color
    {
        get { return color; }
        set { color = value; Refresh(); }
    }

    /// <summary>Shift of the whole layout in local units.</summary>
    public Vector3 Offset
    {
        get { return offset; }
        set { offset = value; Refresh(); }
    }

    /// <summary>Number of lines of the last layout (0 for an empty text).</summary>
    public int LineCount
    {
        get { return mLineCount; }
    }

    /// <summary>The mesh the text is laid out into (the MeshFilter's mesh).</summary>
    public Mesh mesh
    {
        get
        {
            EnsureMesh();
            return mMesh;
        }
    }

    /// <summary>The font the layout uses: Font, else the material's font, else the default.</summary>
    public CCFont EffectiveFont
    {
        get
        {
            if (font != null) return font;
            Renderer r = GetComponent<Renderer>();
            return BitmapManager.GetFont(r != null ? r.sharedMaterial : null);
        }
    }

    //===================================================================================
    // MONOBEHAVIOUR
    //===================================================================================
    private void Awake()
    {
        Refresh();
    }

    /// <summary>A material set after the text changes the font of a text without its own font.</summary>
    private void LateUpdate()
    {
        if (font == null && EffectiveFont != mLaidOutFont) Refresh();
    }

    private void OnDestroy()
    {
        if (mMesh != null) Destroy(mMesh);
    }

    //===================================================================================
    // LAYOUT
    //===================================================================================
    /// <summary>Lays the text out into the mesh again.</summary>
    public void Refresh()
    {
        EnsureMesh();
        CCFont f = EffectiveFont;
        mLaidOutFont = f;

        List<Line> lines = BreakLines(f);
        mLineCount = lines.Count;

        float spacing = f.lineHeight * lineHeight;
        float totalHeight = lines.Count == 0 ? 0f : (lines.Count - 1) * spacing + f.lineHeight;
        float top = verticalAnchor == VerticalAnchorMode.Top ? 0f
            : verticalAnchor == VerticalAnchorMode.Middle ? totalHeight * 0.5f : totalHeight;
        float boxWidth = HasBox ? width : 0f;
        float boxLeft = horizontalAnchor == HorizontalAnchorMode.Left ? 0f
            : horizontalAnchor == HorizontalAnchorMode.Center ? -boxWidth * 0.5f : -boxWidth;

        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<int> triangles = new List<int>();

        for (int i = 0; i < lines.Count; i++)
        {
            string line = lines[i].chars;
            float lineWidth = MeasureWidth(f, line);
            float extra = boxWidth - lineWidth;
            float x = boxLeft;
            float spaceStretch = 0f;
            switch (alignment)
            {
                case AlignmentMode.Center: x += extra * 0.5f; break;
                case AlignmentMode.Right: x += extra; break;
                case AlignmentMode.Justify:
                    int gaps = CountSpaces(line);
                    if (!lines[i].endsParagraph && gaps > 0 && extra > 0f) spaceStretch = extra / gaps;
                    break;
            }

            float lineTop = top - i * spacing;
            for (int c = 0; c < line.Length; c++)
            {
                char ch = line[c];
                Rect quad, uv;
                if (f.GetQuad(ch, out quad, out uv))
                {
                    int start = vertices.Count;
                    vertices.Add(new Vector3(x + quad.xMin, lineTop + quad.yMin, 0f) + offset);
                    vertices.Add(new Vector3(x + quad.xMin, lineTop + quad.yMax, 0f) + offset);
                    vertices.Add(new Vector3(x + quad.xMax, lineTop + quad.yMax, 0f) + offset);
                    vertices.Add(new Vector3(x + quad.xMax, lineTop + quad.yMin, 0f) + offset);
                    uvs.Add(new Vector2(uv.xMin, uv.yMin));
                    uvs.Add(new Vector2(uv.xMin, uv.yMax));
                    uvs.Add(new Vector2(uv.xMax, uv.yMax));
                    uvs.Add(new Vector2(uv.xMax, uv.yMin));
                    triangles.Add(start); triangles.Add(start + 1); triangles.Add(start + 2);
                    triangles.Add(start); triangles.Add(start + 2); triangles.Add(start + 3);
                }
                x += Advance(f, ch);
                if (ch == ' ') x += spaceStretch;
            }
        }

        Color[] colors = new Color[vertices.Count];
        for (int i = 0; i < colors.Length; i++) colors[i] = color;

        mMesh.triangles = new int[0];
        mMesh.vertices = vertices.ToArray();
        mMesh.uv = uvs.ToArray();
        mMesh.colors = colors;
        mMesh.triangles = triangles.ToArray();
        mMesh.RecalculateBounds();
    }

    /// <summary>A positive, finite width (a box of width 0 or an infinite one has nothing to wrap at).</summary>
    private bool HasBox
    {
        get { return width > 0f && !float.IsInfinity(width) && !float.IsNaN(width); }
    }

    private void EnsureMesh()
    {
        if (mMesh == null)
        {
            mMesh = new Mesh();
            mMesh.name = "CCText";
        }
        MeshFilter filter = GetComponent<MeshFilter>();
        if (filter == null) filter = gameObject.AddComponent<MeshFilter>();
        if (filter.sharedMesh != mMesh) filter.sharedMesh = mMesh;
    }

    /// <summary>Splits the text into lines: at line breaks, and at spaces where a word would leave the box.</summary>
    private List<Line> BreakLines(CCFont f)
    {
        List<Line> lines = new List<Line>();
        if (string.IsNullOrEmpty(text)) return lines;
        bool wrap = wordWrap && HasBox;
        string[] paragraphs = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
        foreach (string paragraph in paragraphs)
        {
            StringBuilder current = new StringBuilder();
            float currentWidth = 0f;
            bool hasWord = false;
            int i = 0;
            while (i < paragraph.Length)
            {
                int start = i;
                bool isSpace = char.IsWhiteSpace(paragraph[i]);
                while (i < paragraph.Length && char.IsWhiteSpace(paragraph[i]) == isSpace) i++;
                string token = paragraph.Substring(start, i - start);
                float tokenWidth = MeasureWidth(f, token);
                if (!isSpace && wrap && hasWord && currentWidth + tokenWidth > width)
                {
                    lines.Add(new Line { chars = current.ToString().TrimEnd(), endsParagraph = false });
                    current.Length = 0;
                    currentWidth = 0f;
                }
                current.Append(token);
                currentWidth += tokenWidth;
                if (!isSpace) hasWord = true;
            }
            lines.Add(new Line { chars = current.ToString().TrimEnd(), endsParagraph = true });
        }
        return lines;
    }

    private static float MeasureWidth(CCFont f, string s)
    {
        float w = 0f;
        for (int i = 0; i < s.Length; i++) w += Advance(f, s[i]);
        return w;
    }

    private static float Advance(CCFont f, char c)
    {
        return c == '\t' ? f.GetAdvance(' ') * TAB_SIZE : f.GetAdvance(c);
    }

    private static int CountSpaces(string s)
    {
        int n = 0;
        for (int i = 0; i < s.Length; i++) if (s[i] == ' ') n++;
        return n;
    }
}
