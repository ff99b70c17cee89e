/*
 * Window that plays a lootbox opening without a LeanTween transition. It identifies itself with a
 * new LootboxOpeningWindowType and passes the lootbox view and fade flag from its options to the
 * view model.
 */
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes.Windows
{
	public class LootboxOpeningWindow : Window<LootboxOpeningWindowViewModel, LootboxOpeningWindowOptions>
	{
		public override GalraLio.MyGym.View.UI.WindowType Type
		{
			get
			{
				return new LootboxOpeningWindowType();
			}
		}

		public override LeanTweenType? TweenType
		{
			get
			{
				return LeanTweenType.notUsed;
			}
		}

		protected override LootboxOpeningWindowOptions DefaultOptions 
		{
			get { return new LootboxOpeningWindowOptions(); }
		}
		
		/// <summary>
		/// The options must carry a view, because Init uses it at once and starts the delayed
		/// move-and-open sequence. FadeBackOnStart is set after that and is read later by the view
		/// model's Start.
		/// </summary>
		protected override void ParseOptions(LootboxOpeningWindowOptions opts)
		{
			ViewModel.Init(opts.View);
			ViewModel.FadeBackOnStart = opts.FadeBackOnStart;
		}
	}
}
