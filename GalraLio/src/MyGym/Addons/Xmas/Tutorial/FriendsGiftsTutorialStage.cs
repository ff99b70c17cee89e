/*
 * Lists the stages of the friends gifts tutorial, in order.
 */
namespace GalraLio.MyGym.Addons.Xmas.Tutorial
{
    public enum FriendsGiftsTutorialStage
    {
        Initial = 0,
        InitialPartComplete,
        DemoModePartComplete
    }
}
