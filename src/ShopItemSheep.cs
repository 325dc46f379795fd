/// <summary>
/// Base of the shop items used on a sheep (food, care items, restyling): they are dragged onto
/// a sheep, so by default adult and baby sheep are highlighted as targets. Items for adults only
/// narrow the mask.
/// </summary>
public class ShopItemSheep : ShopItem
{
    public override int GetHighlightBitMask()
    {
        return HighlightProperties.HIGHLIGHT_SHEEP_ADULT | HighlightProperties.HIGHLIGHT_SHEEP_BABY;
    }
}
