/*
 * Bit flags for game modes, so MainGame and DemoLevel can be combined into 3.
 */
using System;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Logic.Core
{
	[Flags]
	public enum GameMode
	{
		MainGame = 1 << 0,
		DemoLevel = 1 << 1
	}
}
