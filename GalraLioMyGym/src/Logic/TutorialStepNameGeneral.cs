namespace GalraLio.MyGym.Logic
{
    /// <summary>
    /// Tutorial step ids sent to analytics by game code rather than by the tutorial scenario.
    /// The values are placeholders numbered in order; the shipped ids are not known.
    /// </summary>
    public static class TutorialStepNameGeneral
    {
        public const int RobotUnlock = 1;
        public const int CarUnlock = 2;
        public const int HelicopterUnlock = 3;
    }
}
