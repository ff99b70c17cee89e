/*
 * UI targets a tutorial can point at, with explicit values 0 to 13; ExerciseButton is the default
 * 0.
 */
namespace GalraLio.MyGym.Logic.Tutorial.Anchors
{
	public enum TutorialAnchorType
	{
		ExerciseButton = 0,
		SkipPanel = 1,
		WheelOfFortune = 2,
		ShopButton = 3,
		DailyQuestsButton = 4,
		FriendsButton = 5,
		CoinsButton = 6,
		BucksButton = 7,
		BackButton = 8,
		ExpandButton = 9,
		HqObject = 10,
		TrainersButton = 11,
		DailyQuestPlate = 12,
		DailyQuestArrow = 13
	}
}
