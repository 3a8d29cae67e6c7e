/*
 * Holds some of the Win32 SWP_* bits as a Flags enum, so they combine with |.
 */
using System;

namespace Bradavex.Welrodor.Ruler.Interop
{
	/// <summary>The SWP_* flags of SetWindowPos.</summary>
	[Flags]
	internal enum SetWindowPosFlags : uint
	{
		NoZOrder = 0x0004,
		NoActivate = 0x0010,
		NoCopyBits = 0x0100,
		NoOwnerZOrder = 0x0200,
		NoSendChanging = 0x0400
	}
}
