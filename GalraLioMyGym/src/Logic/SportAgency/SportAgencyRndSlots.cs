/*
 * Picks random sportsman types for the agency's buy slots, weighting each type inversely to its
 * coin value so that cheaper types come up more often. Init builds the weight table from a
 * type-to-data table, and GetRndType draws from it. The table and its sum are static and shared.
 * Once the sum is non-zero, later calls to Init leave them unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;

#region Потрошитель рандома слотов
namespace GalraLio.MyGym.Logic.SportAgency
{
    public static class SportAgencyRndSlots
    {
        // probabilities
        static List<RndItem> items = new List<RndItem>();
        static int sumProbability = 0;

        // Single item
        private class RndItem
        {
            public SportsmanType type;
            public int probability;
        }

        // Setup distribution
        public static void Init(Dictionary<SportsmanType, SportsmanData> members)
        {
            // After the first successful build, later calls return immediately, even if they pass
            // different types.
            if (sumProbability != 0) return;

            // A null or empty table falls back to Sportsman_0 alone.
            if (members == null || members.Count == 0)
            {
                Debug.LogError("Can't init SportAgencyRndSlots bcs of void table");
                members = new Dictionary<SportsmanType, SportsmanData>()
                {{
                        SportsmanType.Sportsman_0, DataTables.instance.sportsmen[SportsmanType.Sportsman_0]
                }};
            }

            // min coins
            var minCoins = members.Aggregate(int.MaxValue, (current, mem) => 
                Mathf.Min(current, mem.Value.coins));

            // all sportsmans
            var rndTable = members.Select(i => new RndItem
                {
                    type = i.Key,
                    // как дешевые спортсмены выходят чаще
                    probability = (int)((float)minCoins / i.Value.coins * 1000.0f)
                })
                .ToArray();
            // Weights are minCoins divided by coins, times 1000, truncated. For example, with
            // types worth 10 and 40 coins, the weights are 1000 and 250, so the cheaper type is
            // drawn 80% of the time.
            items.AddRange(rndTable);

            // calc sum probability
            sumProbability = rndTable.Sum(i => i.probability);
        }

        // Get Value using distribution \ Получить рандомное значение с учётом распределения
        public static SportsmanType GetRndType()
        {
            // The integer overload of Random.Range excludes its maximum, so the roll falls in 0 to
            // sum−1. Each item owns the span starting at the running cursor. With weights 1000 and
            // 250, a roll of 1100 misses the first span (0–999) and lands in the second
            // (1000–1249).
            var dice = Random.Range(0, sumProbability);
            var cursor = 0;
            foreach (var item in items)
            {
                if (dice >= cursor && dice < (cursor + item.probability))
                {
                    return item.type;
                }
                cursor += item.probability;
            }
            
            var lastItem = items[items.Count - 1];
            if (dice > cursor && dice < (cursor + lastItem.probability))
            {
                return lastItem.type;
            }

            Debug.LogError("ACHTUNG! SportAgencyRndSlots");
            return SportsmanType.Sportsman_0;
        }
    }
}
#endregion
