/*
 * Lock for items that need a player level; it raises the level flag and reports the constructor's
 * level both as Level and as LevelNeeded.
 */
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Locks
{
    public class LevelLock : Lock
    {
		public LevelLock(int level)
		{
			this.Level = level;
		}

		public int Level { get; }

		public override bool IsLockedByLevel
		{
			get
			{
				return true;
			}
		}

		public override int LevelNeeded
		{
			get
			{
				return Level;
			}
		}

    }
}
