/*
 * Storage window bound to StorageWindowViewModel. Its Type is the same Storage window type that
 * StorageOpener requests, and it reports LeanTweenType.notUsed as its tween type.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Logic.Storables.Views
{
	[UsedImplicitly(ImplicitUseTargetFlags.WithMembers | ImplicitUseTargetFlags.WithInheritors)]
	public class StorageWindow : Window<StorageWindowViewModel>
	{
		#region WINDOW

		public override LeanTweenType? TweenType
		{
			get { return LeanTweenType.notUsed; }
		}

		public override View.UI.WindowType Type
		{
			get { return new View.UI.WindowTypes.Storage(); }
		}

		#endregion
	}
}
