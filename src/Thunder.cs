/// <summary>
/// What a lightning strike does to a sheep: health damage (at least DAMAGE, or the whole positive
/// health), energy (the shock wakes it up), mood loss, and heat.
/// </summary>
public static class Thunder
{
	public const float DAMAGE = 40f;
	public const float ENERGY = 30f;
	public const float MOOD = 20f;
	public const float HEAT = 30f;
}
