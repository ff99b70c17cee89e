/*
 * Keeps the sport agency's sell slots, buy slots and buy-refresh timer. InitDefaultItems creates
 * ten sell slots (two Empty, eight Locked) and four buy slots, then calls RefreshBuySlots.
 * RefreshBuySlots rerolls every buy slot through RandomizeBuySlot and restarts the timer. Each
 * roll picks a type, a gender, a generated name and a coin price.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.SportAgency;
using UnityEngine;

namespace GalraLio.MyGym.Data.SportAgency
{
    public class SportAgencyPersistentData
    {
        public List<SportAgencySellSlot> slotsSell = new List<SportAgencySellSlot>();
        public List<SportAgencyBuySlot> slotsBuy = new List<SportAgencyBuySlot>();
        public TimerFloat timerBuySlots;

        public SportAgencyPersistentData()
        {
        }

        public void InitDefaultItems(GenerateRandomName generateRandomName, Dictionary<SportsmanType, SportsmanData> members)
        {
            // Slots are appended, but their state is set through index i, so this expects
            // slotsSell to start empty.
            for (int i = 0; i < 10; i++)
            {
                slotsSell.Add(new SportAgencySellSlot());
                slotsSell[i].state = (i < 2 ? SportAgencySellSlot.State.Empty : SportAgencySellSlot.State.Locked);
            }

            int slotCount = 4;
            for (int i = 0; i < slotCount; i++) slotsBuy.Add(new SportAgencyBuySlot());

            RefreshBuySlots(generateRandomName, members);
        }

        public void RefreshBuySlots(GenerateRandomName generateRandomName, Dictionary<SportsmanType, SportsmanData> members)
        {
            for (int i = 0; i < slotsBuy.Count; i++)
            {
                slotsBuy[i].isSold = false;
                RandomizeBuySlot(i, generateRandomName, members);
            }

            // A new timer replaces the old one on every refresh.
            timerBuySlots = new TimerFloat(14400f);
        }

        public void RandomizeBuySlot(int idx, GenerateRandomName generateRandomName, Dictionary<SportsmanType, SportsmanData> members)
        {
            // The random type table is initialised from members on every call, before the index
            // check.
            SportAgencyRndSlots.Init(members);
            if (idx < slotsBuy.Count)
            {
                SportAgencyBuySlot slot = slotsBuy[idx];
                slot.type = SportAgencyRndSlots.GetRndType();
                // Random.Range with integer bounds excludes the upper one, so the result is 0 or 1
                // with equal chance.
                slot.gender = (UnityEngine.Random.Range(0, 2) == 0) ? PersonAppearance.Gender.Male : PersonAppearance.Gender.Female;
                slot.name = generateRandomName(slot.gender, true);
                // The coin value comes from DataTables, not from members. It is multiplied by a
                // factor from 2.8 to 4.2 and rounded up: a value of 100 with a factor of 3.001
                // gives 300.1, priced at 301.
                int coins = Mathf.CeilToInt(DataTables.instance.sportsmen[slot.type].coins * UnityEngine.Random.Range(2.8f, 4.2f));
                slot.cost = new Cost(Cost.CostType.CoinsOnly, coins, 0);
            }
            else GalraLio.Debug.LogError("RandomizeBuySlot : wrong idx");
        }
    }
}
