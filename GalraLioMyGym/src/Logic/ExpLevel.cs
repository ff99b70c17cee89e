using System;

namespace GalraLio.MyGym.Logic
{
    /// <summary>
    /// Experience and level of the player or of a trainer, read against a table of cumulative
    /// experience totals (reaching entry i means level i+1, as in ExperienceLevels).
    /// With automatic level-up (the player) gained experience raises the level at once. Without it
    /// (a trainer) the level stays until LevelUpManually is called, which raises it to the level
    /// the experience allows and records it as the manual level.
    /// ExpFract is the progress within the level the experience is in (0..1); it is saved so that
    /// the progress survives a change of the table: when a loaded total does not fit the loaded
    /// level any more, the total is placed at that progress within the level.
    /// </summary>
    public class ExpLevel
    {
        public event Action<int, int> ExperienceUpdated;
        public event Action<int> LeveledUp;
        public event Action Updated;

        private readonly int[] table;
        private readonly bool autoLevelUp;
        private int manualLevel;

        public int Level { get; private set; }
        public int Experience { get; private set; }

        public int MaxLevel => table.Length;

        public float ExpFract => GetFract(Experience);

        public bool CanLevelUp => !autoLevelUp && GetLevelByTable(Experience) > Level;

        public ExpLevel(int experience, float expFract, int level, int[] table, bool autoLevelUp = true, int manualLevel = 0)
        {
            this.table = table ?? new int[0];
            this.autoLevelUp = autoLevelUp;
            this.manualLevel = manualLevel;
            Level = Math.Max(0, Math.Min(level, MaxLevel));
            Experience = Math.Max(0, experience);

            // In automatic mode level and total must agree; a table change can break that.
            if (autoLevelUp && GetLevelByTable(Experience) != Level)
                Experience = PlaceInLevel(Level, expFract);
        }

        /// <summary>
        /// Adds experience (ignored unless positive). In automatic mode nothing is added at the top
        /// level, and each level passed raises LeveledUp. Events are raised only if notify is set.
        /// </summary>
        public void AddExp(int exp, bool notify)
        {
            if (exp <= 0 || autoLevelUp && Level >= MaxLevel)
                return;

            Experience += exp;
            if (notify)
                ExperienceUpdated?.Invoke(Experience, exp);

            if (autoLevelUp)
            {
                int newLevel = GetLevelByTable(Experience);
                while (Level < newLevel)
                {
                    Level++;
                    if (notify)
                        LeveledUp?.Invoke(Level);
                }
            }

            if (notify)
                Updated?.Invoke();
        }

        /// <summary>
        /// Raises the level to the one the experience allows, when it is higher.
        /// </summary>
        public void LevelUpManually()
        {
            int newLevel = GetLevelByTable(Experience);
            if (newLevel <= Level)
                return;

            Level = newLevel;
            manualLevel = newLevel;
            LeveledUp?.Invoke(Level);
            Updated?.Invoke();
        }

        public (int experience, float expFract, int level, int manualLevel) GetAllWithManual()
        {
            return (Experience, ExpFract, Level, manualLevel);
        }

        private int GetLevelByTable(int exp)
        {
            for (int i = 0; i < table.Length; i++)
                if (exp < table[i])
                    return i;
            return table.Length;
        }

        private int PrevTotal(int level) => level <= 0 || table.Length == 0 ? 0 : table[Math.Min(level, table.Length) - 1];

        private float GetFract(int exp)
        {
            int level = GetLevelByTable(exp);
            if (level >= table.Length)
                return 1f;
            int prev = PrevTotal(level);
            int span = table[level] - prev;
            return span <= 0 ? 0f : (float) (exp - prev) / span;
        }

        private int PlaceInLevel(int level, float fract)
        {
            int prev = PrevTotal(level);
            if (level >= table.Length)
                return prev;
            int span = table[level] - prev;
            if (span <= 0)
                return prev;
            // Stays below the next total, so the level is kept.
            return prev + Math.Min(span - 1, (int) (Math.Max(0f, Math.Min(1f, fract)) * span));
        }
    }
}
