/// <summary>
/// Wool colours a sheep can have; CustomColor maps each one to its RGB value. kWhite comes first so
/// that an unset field means an uncoloured sheep. Tombstone saves the colour as its number, so new
/// members go at the end.
/// </summary>
public enum SheepColor
{
	kWhite = 0,
	kDarkBrown,
	kBlack,
	kBrightGrey,
	kPink,
	kBrightBlue,
	kBrightGreen,
	kBeige,
	kBlue,
	kGrey,
	kBrightOrange,
	kBrightBrown,
	kPurple,
}
