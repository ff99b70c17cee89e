/*
 * Gives the HUD opener for the shop window options that preselect Category and optionally lock
 * scrolling, then finishes at once. On exit these options are cleared back to null.
 */
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
	/// <summary>
	/// Открыть нужную категорию в магазине при открытии мгазина.
	/// </summary>
	public class ForceShopCategoryToOpenStep : TutorialStep
	{
		public ShopItemType Category;

		public bool LockScroll;

		public override void OnEnter()
		{
			base.OnEnter();
			Presenter.gui.hud.GetWindowOpener(new XShop()).Options = new ShopWindowOptions
			{
				Category = this.Category,
				ScrollLocked = this.LockScroll
			};
			base.Finish();
		}

		public override void OnExit()
		{
			base.OnExit();
			Presenter.gui.hud.GetWindowOpener(new XShop()).Options = null;
		}
	}
}
