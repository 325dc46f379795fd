/// <summary>
/// The currencies of the game. The values run from 0 without gaps, because callers size arrays
/// by the member count and index them with (int)resource (ItemSelectionInputHandler). Saves store
/// the names, not the numbers. The first five are the ones the resource bar shows, in its order.
/// </summary>
public enum Resource
{
	Gem = 0,
	HappyStars,
	Wool,
	Wood,
	Petal,
	Coin,
	ResourceCrystal,
}
