/*
 * Hosts the bank view model as a window; the opening options choose the currency and free amount,
 * and the default is FitBucks. Unless the options skip the check, a failed network check right
 * after filling leads to OnBackgroundClick. The item grid can be resized to a fixed cell layout.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Windows
{
	public class BankWindow : Window<BankViewModel, BankWindowOptions>
	{
		[EditorAssigned, SerializeField]
		bool resizeItems = true;

		public override WindowType Type { get { return new Bank(); } }
		public override LeanTweenType? TweenType
		{
			get
			{
				return LeanTweenType.notUsed;
			}
		}

		protected override BankWindowOptions DefaultOptions
		{
			get
			{
				return new BankWindowOptions {Currency = Logic.Currencies.CurrencyType.FitBucks};
			}
		}

		/// <summary>
		/// Items are filled before the network check, so the list is populated even when
		/// OnBackgroundClick follows. With no view model, the options are ignored.
		/// </summary>
		protected override void ParseOptions(BankWindowOptions opts)
		{
			if (ViewModel == null)
			{
				return;
			}

			ViewModel.Show(opts.Currency, opts.FreeAmount);

			if (opts.DoNotCheckInternet || ViewModel.CheckAndReportNetworkState())
			{
				return;
			}

			OnBackgroundClick();
		}

		/// <summary>
		/// Fits a grid of three columns and two rows, using the left padding as every gap. A
		/// 400-wide rect with padding 10 gives cells (400 - 40) / 3 = 120 wide.
		/// </summary>
		protected override void CheckLayout()
		{
			if (!resizeItems)
			{
				return;
			}

			var group = GetComponentInChildren<GridLayoutGroup>();
			var spacing = group.padding.left;
			var rect = group.GetComponent<RectTransform>().rect;
			var cellWidth = (rect.width - spacing*4)/3;
			var cellHeight = (rect.height - spacing*3)/2;
			group.cellSize = new Vector2(cellWidth, cellHeight);
		}
	}
}
