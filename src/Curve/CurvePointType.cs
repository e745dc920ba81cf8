namespace Curve
{
	/*
	 * How a point's front handle follows its back handle: same direction, or same direction and length
	 */
	public enum CurvePointType
	{
		Aligned,
		Mirrored
	}
}
