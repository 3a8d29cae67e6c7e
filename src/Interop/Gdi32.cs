/*
 * Declares the GDI calls that create a rectangular region, combine two regions into a destination
 * region and free a GDI object such as a region.
 */
using System;
using System.Runtime.InteropServices;

namespace Bradavex.Welrodor.Ruler.Interop
{
	/// <summary>The gdi32.dll region functions the ruler calls.</summary>
	internal static class Gdi32
	{
		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

		[DllImport("gdi32.dll")]
		public static extern int CombineRgn(IntPtr destination, IntPtr source1, IntPtr source2, CombineMode mode);

		[DllImport("gdi32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool DeleteObject(IntPtr gdiObject);
	}
}
