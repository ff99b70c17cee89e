namespace GalraLio.MyGym.View.UI.OverheadUI {
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Icons compare themselves to each other, so a list of them can be sorted without a separate
	/// comparer.
	/// </summary>
	public interface IIconManage : IComparer<IIconManage> {
		bool IsVisible { get; }

		int SortingLayer { get; }

		Transform Transform { get; }

		/// <summary>
		/// Forces given camera to look exactly at widget.
		/// Should be called AFTER worldCamera moved/rotated and BEFORE rendering.
		/// </summary>
		/// <param name="mainCamera">Main camera with near or far plane as 0</param>
		/// <param name="canvasWorldCamera">CanvasCamera coorected to Main Camera</param>
		/// <param name="forceUpdate">Function will place and scale widget even if it is out of camera frustum</param>
		bool UpdatePositionAndScale(Camera mainCamera, Camera canvasWorldCamera, bool forceUpdate, bool allowScale, ZoomSettings zoomSettings, Rect cameraRect = default(Rect));
	}
}
