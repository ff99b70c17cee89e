/*
 * Event signatures for game start, an impending restart, and save game creation.
 */
using Core;

namespace Logic.Core
{
	public delegate void GameStartedEvent(bool isFreshInstall);

	public delegate void WillRestartGameEvent(GameMode mode, DemoLevelSource demoLevelSource);

	public delegate void SaveGameCreatedEvent();
}
