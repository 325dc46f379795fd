/// <summary>
/// Marks an object that gamepad cursors and dragged shop items may highlight. The mask combines
/// the HighlightProperties.HIGHLIGHT_* bits of what the object is.
/// </summary>
public interface Highlightable
{
	int GetHighlightMask();
}
