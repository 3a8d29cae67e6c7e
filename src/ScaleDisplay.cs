using System;

namespace Bradavex.Welrodor.Ruler
{
	/// <summary>Which scales are shown: the outer one along the ruler, the inner ones along the hole.</summary>
	[Flags]
	public enum ScaleDisplay
	{
		Outer = 1,
		Inner = 2,
		Both = Outer | Inner
	}
}
