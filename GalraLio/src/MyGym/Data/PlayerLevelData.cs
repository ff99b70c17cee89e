/*
 * Balance row describing one player level's experience, rewards and two resource names.
 */
namespace GalraLio.MyGym.Data {
	public class PlayerLevelData {
        public int exp;
        public int reward;
        public int dailyquest_coins;
        public int dailyquest_exp;
	    public int lvl;
		public string resource_1;
		public string resource_2;
	}
}
