/*
 * Fetches the pending special offers and, if there are any, opens the special offers window with
 * them as an array. The command retains itself and subscribes to the GUI root's window-close
 * event. It unsubscribes and releases itself on the first close event of any window type, because
 * the handler ignores which type was closed.
 */
using System.Linq;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.Offers;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Game
{
	public class CheckForAvailableOffersCommand : Command
	{
		GUIRoot gui;

		[Inject] public ISpecialOffersProvider SpecialOffers { get; set; }
		[Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

		public override void Execute()
		{
			var offers = SpecialOffers.FetchPendingOffers();

			// With no offers the command ends at once and is never retained.
			if (!offers.Any()) {
				return;
			}

			Retain();
			gui = Object.FindObjectOfType<GUIRoot>();

			gui.windows.OnWindowCloseEvent += OnWindowClosed;

			WindowWithOptionsRequest.Dispatch(WindowTypes.SpecialOffers, new SpecialOffersWindowOptions { Offers = offers.ToArray() });
		}

		void OnWindowClosed(WindowTypes type)
		{
			gui.windows.OnWindowCloseEvent -= OnWindowClosed;

			Release();
		}
	}
}
