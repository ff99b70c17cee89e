/*
 * Switches the game into its Startup state by dispatching the SwitchGameState signal, and
 * completes as soon as that dispatch returns.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
	public class SetupGlobalComponentsCommand : Command
	{
		[Inject] public Logic.Core.Game Game { get; set; }

		[Inject] public ISocialManager SocialManager { get; set; }

		[Inject] public IFriendsManager FriendsManager { get; set; }

		[Inject] public ISplash Splash { get; set; }

		[Inject] public SwitchGameState SwitchGameState { get; set; }

		public override void Execute()
		{
			SwitchGameState.Dispatch(GameState.Startup);
		}
	}
}
