/*
 * Holds the Win32 HT* codes for the four sizing edges and four corners. They are typed as IntPtr
 * so that a WM_NCHITTEST hook can return one directly, and Windows then resizes from that edge.
 */
using System;

namespace Bradavex.Welrodor.Ruler.Interop
{
	/// <summary>The HT* sizing border values a WM_NCHITTEST handler returns.</summary>
	internal static class HitTestResults
	{
		public static readonly IntPtr Left = new IntPtr(10);
		public static readonly IntPtr Right = new IntPtr(11);
		public static readonly IntPtr Top = new IntPtr(12);
		public static readonly IntPtr TopLeft = new IntPtr(13);
		public static readonly IntPtr TopRight = new IntPtr(14);
		public static readonly IntPtr Bottom = new IntPtr(15);
		public static readonly IntPtr BottomLeft = new IntPtr(16);
		public static readonly IntPtr BottomRight = new IntPtr(17);
	}
}
