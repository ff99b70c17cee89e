/*
 * Stages of the friends gifts tutorial: initial, initial part done, demo part done.
 */
namespace GalraLio.MyGym.Modules.Xmas.Tutorial
{
    public enum FriendsGiftsTutorialStage
    {
        Initial,
        InitialPartComplete,
        DemoModePartComplete
    }
}
