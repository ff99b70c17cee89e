/*
 * Adds an IsNot check that is true when a window type is neither TWinType nor a subclass of it; a
 * null instance also yields true.
 */
namespace GalraLio.MyGym.View.UI.WindowTypes
{
	public static class WindowTypeExtension
	{
		public static bool IsNot<TWinType>(this WindowType me)
			where TWinType : WindowType
		{
			return !(me is TWinType);
		}

	}
}
