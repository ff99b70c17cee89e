/*
 * Lists the anchor kinds a tutorial can point at: buttons for exercise, shop, coins, bucks and
 * back, the daily quest plate and arrow, the event map and start button, and the training slots.
 */
namespace GalraLio.MyGym.Logic.Tutorial.Anchors
{
    public enum TutorialAnchorType
    {
        ExerciseButton,
        SkipPanel,
        WheelOfFortune,
        ShopButton,
        DailyQuestsButton,
        FriendsButton,
        CoinsButton,
        BucksButton,
        BackButton,
        ExpandButton,
        HqObject,
        TrainersButton,
        DailyQuestPlate,
        DailyQuestArrow,
        EventMap,
        EventStartButton,
        CareeristDetails,
        CustomTraining,
        FirstTrainingSlot,
        SecondTrainingSlot,
        StartTraining
    }
}
