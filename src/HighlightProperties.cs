/*
 * Holds one highlight request as a plain value: the requesting object, a bitmask of the kinds of
 * thing to highlight, a position, and whether that position is in screen space.
 */
using UnityEngine;

public struct HighlightProperties {
    /// <summary>
    /// Each constant is a distinct bit, so several kinds combine with OR; e.g. HIGHLIGHT_FLOWER |
    /// HIGHLIGHT_MUSHROOM is 64 | 128 = 192.
    /// </summary>
    public static int HIGHLIGHT_PROPS = 1 << 0;
    public static int HIGHLIGHT_SHEEP_ADULT = 1 << 1;
    public static int HIGHLIGHT_SHEEP_BABY = 1 << 2;
    public static int HIGHLIGHT_CLOUD = 1 << 3;
    public static int HIGHLIGHT_RESOURCE = 1 << 4;
    public static int HIGHLIGHT_HAPPY_STAR = 1 << 5;
    public static int HIGHLIGHT_FLOWER = 1 << 6;
    public static int HIGHLIGHT_MUSHROOM = 1 << 7;
    public static int HIGHLIGHT_HEART = 1 << 8;
    public static int HIGHLIGHT_SHEEP_WITH_HAIR = 1 << 9;
    public static int HIGHLIGHT_TOYS = 1 << 10;
    public static int HIGHLIGHT_RESOURCE_COLLECTED = 1 << 11;
    public static int HIGHLIGHT_SNOWBALL = 1 << 12;

    public GameObject highlightRequester;
    /// <summary>
    /// Built from the HIGHLIGHT_ constants above, one bit per kind.
    /// </summary>
    public int bitmask;
    public Vector3 position;
    public bool useScreenSpace;

    public HighlightProperties(GameObject highlightRequester, int bitmask, Vector3 position, bool useScreenSpace) {
        this.highlightRequester = highlightRequester;
        this.bitmask = bitmask;
        this.position = position;
        this.useScreenSpace = useScreenSpace;
    }
}
