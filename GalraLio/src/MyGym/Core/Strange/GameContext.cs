/*
 * String names for the Global and Game contexts.
 */
namespace GalraLio.MyGym.Core.Strange
{
    public static class GameContext
    {
        public const string Global = "Global";
        public const string Game = "Game";
    }
}
