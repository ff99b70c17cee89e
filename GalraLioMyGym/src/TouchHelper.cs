/*
 * Returns the inverse of screen DPI, assuming 400 when Screen.dpi is unknown. Also gives a touch
 * count that is 1 on the frame the mouse button goes down.
 */
using UnityEngine;

internal static class TouchHelper
{
	public static float GetDpiCoef()
	{
		var deviceDpi = (float) 400;
		if (Screen.dpi > 0)
		{
			deviceDpi = Screen.dpi;
		}
		return 1.0f / deviceDpi;
	}

	public static int GetTouchesCount()
	{
		if (Input.mousePresent)
		{
			if (Input.GetMouseButtonDown(0))
			{
				return 1;
			}
		}
		if (Input.touchSupported)
		{
			return Input.touchCount;
		}

		return 0;
	}
}
