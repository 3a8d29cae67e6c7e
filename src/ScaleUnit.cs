namespace Bradavex.Welrodor.Ruler
{
	/// <summary>The unit the ruler's scales are drawn in.</summary>
	public enum ScaleUnit
	{
		Pixel,
		Point,
		Centimeter,
		Inch
	}
}
