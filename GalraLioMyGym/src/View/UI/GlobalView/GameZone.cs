/*
 * The named game areas a global view can refer to, such as the gym, juice bar and stadiums.
 */
namespace GalraLio.MyGym.View.UI.GlobalView
{
	public enum GameZone {
		Gym,
		JuiceBar,
		ProSportClub,
		Hq,
		Storage,
		SportAgency,
		FootballStadium,
		TennisStadium,
		BeachVolleyball,
		MailBox,
		WheelOfFortune
	}
}
