/*
 * Holds the sport agency's sell slots, buy slots and the buy-slot refresh timer. It also creates
 * and rerolls buy offers. InitDefaultItems builds the slots and calls RefreshBuySlots. That method
 * resets every buy slot through RandomizeBuySlot and restarts the timer.
 */
using System.Collections.Generic;
using UnityEngine;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.SportAgency;
using GalraLio.MyGym.Logic.SportAgency;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("SportAgencyData")]
    public class SportAgencySaveModel : IComponentSave
    {
        public TimerFloat timerBuySlots;
        public List<SportAgencySellSlot> slotsSell = new List<SportAgencySellSlot>();
        public List<SportAgencyBuySlot> slotsBuy = new List<SportAgencyBuySlot>();

        /// <summary>
        /// This method expects both lists to be empty. It indexes slotsSell from 0, so existing
        /// entries would be relabeled instead of the new ones.
        /// </summary>
        public void InitDefaultItems( GenerateRandomName generateRandomName, Dictionary<SportsmanType, SportsmanData> members )
        {
            // init states of 10 slot
            for( int i = 0; i < 10; i++ )
            {
                slotsSell.Add( new SportAgencySellSlot() );    
                // Of the 10 sell slots, indices 0 and 1 become Closed and the other 8 Locked.
                slotsSell[i].state = i < 2
                    ? SportAgencySellSlot.State.Closed
                    : SportAgencySellSlot.State.Locked;
            }
            
            // fed 4 default items
            for( int i = 0, count = 4; i < count; i++ )
            {
                slotsBuy.Add( new SportAgencyBuySlot() );
            }

            RefreshBuySlots( generateRandomName, members );
        }

        public void RefreshBuySlots( GenerateRandomName generateRandomName, Dictionary<SportsmanType, SportsmanData> members )
        {
            // Each slot is marked unsold before it is rerolled, so a slot sold earlier gets a
            // fresh offer.
            for( int i = 0; i < slotsBuy.Count; i++ )
            {
                slotsBuy[i].isSold = false;
                RandomizeBuySlot( i, generateRandomName, members );
            }

            // The timer restarts at 4*60*60, which is 14400.
            timerBuySlots = new TimerFloat( 4 * 60 * 60 );
        }

        public void RandomizeBuySlot( int idx, GenerateRandomName generateRandomName, Dictionary<SportsmanType, SportsmanData> members )
        {
            // SportAgencyRndSlots is initialised on every call, before the index check.
            SportAgencyRndSlots.Init( members );

            // Only the upper bound is checked. A negative idx reaches the list indexer, which
            // throws.
            if( idx < slotsBuy.Count )
            {
                var slot = slotsBuy[idx];
                slot.type = SportAgencyRndSlots.GetRndType();
                // UnityEngine's integer Random.Range excludes its maximum, so this picks 0 or 1.
                slot.gender = (PersonAppearance.Gender)Random.Range( 0, 2 );
                slot.name = generateRandomName.Invoke( slot.gender, true );
                // The base coins are scaled by a factor from 2.8 to 4.2 and rounded up. For 100
                // base coins, 3.05 gives 305, with a range of 280 to 420.
                var cost = Mathf.CeilToInt( DataTables.instance.sportsmen[slot.type].coins * Random.Range( 2.8f, 4.2f ) );
                slot.cost = new Cost( Cost.CostType.CoinsOnly, cost, 0 );
            }
            else
            {
                Debug.LogError( "RandomizeBuySlot : wrong idx" );
            }
        }
    }
}
