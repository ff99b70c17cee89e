/*
 * Labels for a save's origin; Local maps to "Offline" and Remote to "Online".
 */
namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
	public static class SaveOrigin
	{
		public const string Local = "Offline";
		public const string Remote = "Online";
		public const string Friend = "Friend";
	}
}
