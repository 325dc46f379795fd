using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the CCFont that belongs to a text material. Fonts shipped under Resources/Fonts are
/// matched by the material's name; a material without one gets a default font named after it, so
/// every text material answers with metrics.
/// </summary>
public static class BitmapManager
{
    private const string FONT_FOLDER = "Fonts";

    /// <summary>Font of the small labels (shop price tags).</summary>
    public static CCFont smallFont;

    private static readonly Dictionary<Material, CCFont> sFontsByMaterial = new Dictionary<Material, CCFont>();
    private static readonly Dictionary<string, CCFont> sFontsByName = new Dictionary<string, CCFont>();
    private static CCFont sDefaultFont;
    private static bool sLoaded;

    /// <summary>Reads the shipped fonts; called once at startup and again on demand.</summary>
    public static void Load()
    {
        sLoaded = true;
        sFontsByMaterial.Clear();
        sFontsByName.Clear();
        foreach (CCFont font in Resources.LoadAll<CCFont>(FONT_FOLDER))
        {
            if (font != null && !sFontsByName.ContainsKey(font.name)) sFontsByName.Add(font.name, font);
        }
        CCFont small;
        smallFont = sFontsByName.TryGetValue("SmallFont", out small) ? small : DefaultFont;
    }

    /// <summary>The font every text uses when nothing else is known.</summary>
    public static CCFont DefaultFont
    {
        get
        {
            if (sDefaultFont == null) sDefaultFont = new CCFont("DefaultFont");
            return sDefaultFont;
        }
    }

    public static CCFont GetFont(Material material)
    {
        if (!sLoaded) Load();
        if (material == null) return DefaultFont;
        CCFont font;
        if (sFontsByMaterial.TryGetValue(material, out font) && font != null) return font;
        if (!sFontsByName.TryGetValue(material.name ?? "", out font) || font == null)
        {
            font = new CCFont(material.name);
            sFontsByName[material.name ?? ""] = font;
        }
        sFontsByMaterial[material] = font;
        return font;
    }
}
