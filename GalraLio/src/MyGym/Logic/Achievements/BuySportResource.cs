/*
 * StaticEvent type whose listeners take no arguments, named for buying a sport resource.
 */
using System;
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Achievements
{
	public class BuySportResource : StaticEvent<BuySportResource.Delegate>
	{
		public delegate void Delegate();		
	}
}
