/*
 * HUD modes as single-bit flags, so several can be combined with bitwise OR.
 */
namespace GalraLio.MyGym.View.UI.HUD
{
	using System;

	[Flags]
	public enum HUDMode {
		/// <summary>
		/// None is bit 0 (value 1), not zero, so an all-zero HUDMode matches no named member.
		/// </summary>
		None        = 1 << 0, // Default or unset
		Club        = 1 << 1,
		SportClub   = 1 << 2,
		JuiceBar    = 1 << 3,
		Editing     = 1 << 4,
		Customize   = 1 << 5,
		JuiceCafe   = 1 << 6,
	}
}
