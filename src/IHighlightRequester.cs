/// <summary>
/// Asks ObjectHighlightHandler to mark the nearest input handler whose Highlightable mask matches
/// the requested bits, every frame while registered.
/// </summary>
public interface IHighlightRequester : INullableUnityObject
{
	HighlightProperties GetHighlightProperties();
}
