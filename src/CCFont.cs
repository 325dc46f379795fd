using System;
using UnityEngine;

/// <summary>
/// Bitmap font asset read by CCText: line metrics and one glyph entry per character, in font units
/// where a line is lineHeight tall. A font without glyph entries (a blank placeholder) answers every
/// character with the defaults: an advance of defaultAdvance and a glyph box filling the line.
/// </summary>
[Serializable]
public class CCFont : UnityEngine.Object
{
    /// <summary>
    /// One character of the font atlas. Offsets are measured from the pen position on the line's
    /// top edge, y growing downwards; uv is the glyph's rectangle in the atlas (0..1).
    /// </summary>
    [Serializable]
    public class Glyph
    {
        public int id;
        public float xOffset;
        public float yOffset;
        public float width;
        public float height;
        public float xAdvance;
        public Rect uv;
    }

    /// <summary>Distance from one line's top to the next line's top.</summary>
    public float lineHeight = 1f;

    /// <summary>Distance from a line's top to its baseline.</summary>
    public float baseline = 0.8f;

    /// <summary>Advance of a character the font has no glyph for.</summary>
    public float defaultAdvance = 0.5f;

    /// <summary>Advance of a space when the font has no glyph for it.</summary>
    public float spaceAdvance = 0.5f;

    public Glyph[] glyphs = new Glyph[0];

    public CCFont() { name = "DefaultFont"; }

    public CCFont(string fontName) { name = fontName; }

    /// <summary>The glyph entry for c, or null when the font has none.</summary>
    public Glyph GetGlyph(char c)
    {
        if (glyphs == null) return null;
        for (int i = 0; i < glyphs.Length; i++)
        {
            if (glyphs[i] != null && glyphs[i].id == c) return glyphs[i];
        }
        return null;
    }

    /// <summary>How far the pen moves after c.</summary>
    public float GetAdvance(char c)
    {
        Glyph g = GetGlyph(c);
        if (g != null) return g.xAdvance;
        return c == ' ' ? spaceAdvance : defaultAdvance;
    }

    /// <summary>
    /// The quad of c relative to the pen on the line's top edge (y up, so the quad lies below 0),
    /// and its atlas uv. False for characters that draw nothing (white space).
    /// </summary>
    public bool GetQuad(char c, out Rect quad, out Rect uv)
    {
        quad = new Rect();
        uv = new Rect(0f, 0f, 1f, 1f);
        if (char.IsWhiteSpace(c)) return false;
        Glyph g = GetGlyph(c);
        if (g == null)
        {
            quad = new Rect(0f, -lineHeight, defaultAdvance, lineHeight);
            return true;
        }
        quad = new Rect(g.xOffset, -g.yOffset - g.height, g.width, g.height);
        uv = g.uv;
        return g.width > 0f && g.height > 0f;
    }
}
