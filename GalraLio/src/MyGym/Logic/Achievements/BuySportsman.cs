/*
 * StaticEvent type whose listeners take no arguments, named for buying a sportsman.
 */
using System;
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Achievements
{
	public class BuySportsman : StaticEvent<BuySportsman.Delegate>
	{
		public delegate void Delegate();
	}
}
