namespace Cloud
{
	/// <summary>
	/// Size classes of a cloud. The value of each is the smallest cloud size (in merged small
	/// clouds) of that class: a cloud of size 3 is kMedium, one of size 8 or more kLarge.
	/// </summary>
	public enum SizeCategory
	{
		kNone = 0,
		kSmall = 1,
		kMedium = 2,
		kBig = 4,
		kLarge = 8,
	}
}
