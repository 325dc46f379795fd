/// <summary>
/// Holds four float offsets that bound movement: minimum and maximum along x, and along y.
/// </summary>
public struct MovementLimitation {
	public MovementLimitation(float minX, float maxX, float minY, float maxY) {
		minXOffset = minX;
		maxXOffset = maxX;
		minYOffset = minY;
		maxYOffset = maxY;
	}

	public float minXOffset;
	public float maxXOffset;
	public float minYOffset;
	public float maxYOffset;
}
