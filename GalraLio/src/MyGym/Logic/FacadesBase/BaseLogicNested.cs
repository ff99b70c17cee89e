/*
 * Holds the game core passed in at construction and gives derived logic classes that core, the
 * player profile read through it, and whether the core's tutorial is running.
 */
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.PlayerProfile;
using UnityEngine;

namespace GalraLio.MyGym.Logic.FacadesBase
{
	public class BaseLogicNested
	{

		private IGameCore _gameCore;
		public BaseLogicNested(IGameCore gameCore)
		{
			_gameCore = gameCore;
		}

		protected IGameCore gameCore
		{
			get { return _gameCore; }
		}

		public IPlayerProfileManager playerProfile
		{
			get { return gameCore.playerProfile; }
		}

		public bool isAnyTutorialRunning
		{
			get { return gameCore.quests.tutorial.isRunning; }
		}
	}
}
