namespace Bradavex.Welrodor.Ruler.Interop
{
	/// <summary>The RGN_* modes of CombineRgn.</summary>
	internal enum CombineMode
	{
		/// <summary>RGN_DIFF: the parts of the first region that are not in the second.</summary>
		Difference = 4
	}
}
