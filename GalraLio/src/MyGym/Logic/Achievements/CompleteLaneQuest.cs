/*
 * StaticEvent type whose listeners take no arguments, named for completing a lane quest.
 */
using System;
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Achievements
{
	public class CompleteLaneQuest : StaticEvent<CompleteLaneQuest.Delegate>
	{
		public delegate void Delegate();
	}
}
