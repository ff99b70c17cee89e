/*
 * Save migration from version 26 to 27 that reads a profile's integer experience and level and
 * adds a fractional progress value computed against a fixed cumulative threshold table.
 * ConvertInternal pulls both numbers from PlayerProfile.data, and GetExpRatio combines the
 * threshold for the level with the next threshold above the experience. The result is written
 * beside the original fields.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    internal class ExperienceToFractionalConverter : IncrementalSaveConverter
    {
        /// <summary>
        /// Ascending cumulative thresholds: entry i-1 is the lower bound for level i, and the first
        /// entry greater than the experience is the upper bound.
        /// </summary>
        private readonly int[] oldTable =
        {
            0,
            2,
            9,
            18,
            54,
            106,
            186,
            346,
            606,
            986,
            1506,
            2226,
            3426,
            5026,
            7226,
            10226,
            14226,
            19426,
            26026,
            34026,
            44026,
            56026,
            70026,
            87026,
            107026,
            131026,
            159026,
            192026,
            230026,
            274026,
            325026,
            384026,
            452026,
            530026,
            619026,
            720026,
            834026,
            962026,
            1105026,
            1264026,
            1440026,
            1634026,
            1847026,
            2080026,
            2334026,
            2610026,
            2909026,
            3232026,
            3580026,
            3954026,
            4355026,
            4784026,
            5242026,
            5730026,
            6249026,
            6800026,
            7384026,
            8002026,
            8655026,
            9344026,
        };

        protected override bool CanConvertFromVersion(int version)
        {
            return version == 26;
        }

        public override int GoalVersion => 27;

        protected override void ConvertInternal(JObject jObject)
        {
            var expJValue = jObject["PlayerProfile"]?["data"]?["experience"];
            var levelJValue = jObject["PlayerProfile"]?["data"]?["level"];
            // A save that lacks either field is left unchanged rather than failing.
            if (expJValue == null || levelJValue == null)
                return;

            var exp = expJValue.Value<int>();
            var level = levelJValue.Value<int>();

            var fractionalExp = GetExpRatio(exp, level);

            // Added as a new key, so the existing experience and level values stay in the save.
            jObject["PlayerProfile"]["data"]["experienceFract"] = fractionalExp;
        }

        private float GetExpRatio(int expValue, int curLevel)
        {
            // Levels at or past the table's end count as full progress.
            if (curLevel >= oldTable.Length)
                return 1;

            // Example: exp 12 at level 3 gives (12 - 9) / (18 - 9), about 0.33.
            return (float) (expValue - OldGetPrevExpThreshold(curLevel))
                   / (OldGetCurrentExpThreshold(expValue) - OldGetPrevExpThreshold(curLevel));
        }

        private int OldGetPrevExpThreshold(int level)
        {
            var prevThreshold = 0;
            for (var i = 0; i < oldTable.Length; i++)
            {
                // Returns the entry just before index level, so level 0 and negative levels yield
                // 0.
                if (level == i)
                    return prevThreshold;
                prevThreshold = oldTable[i];
            }
            return 0;
        }

        private int OldGetCurrentExpThreshold(int expValue)
        {
            for (var i = 0; i < oldTable.Length; i++)
            {
                var threshold = oldTable[i];
                if (expValue < threshold)
                    return threshold;
            }
            return -1;
        }
    }
}
