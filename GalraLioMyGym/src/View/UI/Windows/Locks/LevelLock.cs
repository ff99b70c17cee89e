/*
 * Lock that blocks an item until a level is reached, exposing that level as LevelNeeded.
 */
namespace GalraLio.MyGym.View.UI.Windows.Locks
{
    public class LevelLock : Lock
    {
        public int Level { get; }

        public override bool IsLockedByLevel => true;
		
		public override int LevelNeeded => Level;
		
		public LevelLock(int level)
        {
			Level = level;
		}
    }
}
