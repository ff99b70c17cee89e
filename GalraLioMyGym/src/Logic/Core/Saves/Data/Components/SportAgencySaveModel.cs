/*
 * Holds the sport agency's sell and buy slots, plus the timer for the next buy-slot reshuffle, and
 * fills them on first use. InitDefaultItems builds both slot lists and then calls RefreshBuySlots.
 * That call rerolls every buy slot through RandomizeBuySlot and restarts the timer.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.SportAgency;
using GalraLio.MyGym.Logic.SportAgency;
using UnityEngine;
using static GalraLio.MyGym.Data.Person.PersonAppearance;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("SportAgencyData")]
    public class SportAgencySaveModel : IComponentSave
    {
        public List<SportAgencySellSlot> slotsSell = new List<SportAgencySellSlot>();
        public List<SportAgencyBuySlot> slotsBuy = new List<SportAgencyBuySlot>();

        public TimerFloat timerBuySlots;

        public void InitDefaultItems(GenerateRandomName generateRandomName, Dictionary<SportsmanType, SportsmanData> members)
        {
            for (int i = 0; i < 10; i++)
            {
                slotsSell.Add(new SportAgencySellSlot());
                // Ten sell slots: indices 0 and 1 start Empty and the rest start Locked.
                slotsSell[i].state = i < 2 ? SportAgencySellSlot.State.Empty : SportAgencySellSlot.State.Locked;
            }

            int startSlots = 4;
            for (int i = 0; i < startSlots; i++)
                slotsBuy.Add(new SportAgencyBuySlot());

            RefreshBuySlots(generateRandomName, members);
        }

        public void RefreshBuySlots(GenerateRandomName generateRandomName, Dictionary<SportsmanType, SportsmanData> members)
        {
            for (int i = 0; i < slotsBuy.Count; i++)
            {
                // Clears the sold flag so every rerolled slot can be bought again.
                slotsBuy[i].isSold = false;
                RandomizeBuySlot(i, generateRandomName, members);
            }

            // Replaced on every refresh, so the countdown restarts from 4 * 3600 = 14400.
            timerBuySlots = new TimerFloat(4 * 3600);
        }

        public void RandomizeBuySlot(int idx, GenerateRandomName generateRandomName, Dictionary<SportsmanType, SportsmanData> members)
        {
            // Runs on every call, before the index check.
            SportAgencyRndSlots.Init(members);
            if (idx < slotsBuy.Count)
            {
                SportAgencyBuySlot slot = slotsBuy[idx];

                slot.type = SportAgencyRndSlots.GetRndType();
                // Integer Range excludes its maximum, so this picks 0 or 1.
                slot.gender = (Gender)(Random.Range(0, 2));
                slot.name = generateRandomName(slot.gender, true);

                // The base coins are multiplied by a random factor from 2.8 to 4.2 and rounded up:
                // 100 coins × 2.805 = 280.5, which gives 281.
                int cost = Mathf.CeilToInt(DataTables.instance.sportsmen[slot.type].coins * Random.Range(2.8f, 4.2f));
                slot.cost = new Cost(Cost.CostType.CoinsOnly, cost, 0);
            }
            else
                Debug.LogError("RandomizeBuySlot : wrong idx");
        }
    }
}
