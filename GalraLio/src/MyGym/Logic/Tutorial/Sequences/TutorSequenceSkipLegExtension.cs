/*
 * Guides the player to skip the assembly of a newly placed piece of equipment. Birth and death
 * events, subscribed in Init, keep the equipment field pointing at the latest non-restored item
 * whose estate type id is 3. IsNeeded is true only while that field is set, and a matching birth
 * also asks Logic to start needed sequences. Start subscribes to assembly completion and queues
 * two steps: select the equipment with the camera on it, then point at the HUD skip panel until it
 * hides. When assembly of that same equipment completes, the sequence ends, and CompleteSequence
 * clears the field.
 */
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Events;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.Utils;
using UnityEngine;
using IPersonManager = GalraLio.MyGym.Logic.Persons.IPersonManager;
using Object = System.Object;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
   public class TutorSequenceSkipLegExtension : TutorSequenceBase
   {
      public override string ID => "TutorSkipLegExtension";
      public override bool IsNeeded => equipment != null;
      public override bool NeedBlockGameSave => true;
      public override bool NeedBlockHUD => false;

      [Inject]
      public IRewarder      Rewarder         { get; set; }
      [Inject]
      public IWallet        Wallet           { get; set; }
      [Inject]
      public IEquipmentManager EquipmentManager { get; set; }

      // fields -----------------------------------------------------------------------------------
      private Equipment equipment;

      // public -----------------------------------------------------------------------------------
      public override bool Init()
      {
         if (!base.Init())
            return false;

         // These subscriptions last for the whole life of the object, so the equipment is tracked
         // even before the sequence starts; OnDestroy removes both.
         StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Event += OnEquipmentBirth;

         StaticEvent<EquipmentDeathEvent.Delegate, int>.Event += OnEquipmentDeath;
         return true;
      }

      public override void OnDestroy()
      {
         base.OnDestroy();

         StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Event -= OnEquipmentBirth;
         StaticEvent<EquipmentDeathEvent.Delegate, int>.Event -= OnEquipmentDeath;

         // The assembly subscription is added only in Start, so it is removed only when WasStarted
         // is set.
         if (WasStarted)
            StaticEvent<EquipmentAssemblyCompleteEvent.Delegate, Equipment, bool>.Event -= OnEquipmentAssemblyComplete;
      }

      public override void Start()
      {
         // Subscribed before the steps are queued and base.Start runs, so an assembly that
         // finishes during the steps ends the sequence.
         StaticEvent<EquipmentAssemblyCompleteEvent.Delegate, Equipment, bool>.Event += OnEquipmentAssemblyComplete;

         AddStep()
            .DebugName("Select equip")
            .MoveCamera(() => Presenter.GetWorldPositionProvider(equipment))
            .Do(() =>
            {
               EquipmentManager.SelectEquipmentRequest(equipment.id);
            });

         AddStep()
            .DebugName("Skip assembling")
            .ShowTutorialMessage(Loc.Get("skipLegExtension"))
            .ShowRect(() => (RectTransform)Presenter.gui.hud.skipPanel.transform)
            .ShowOverheadArrowAt(() => Presenter.gui.hud.skipPanel.transform, new Vector3(-200f, 75, 0f),
                                 new Vector3(0f, 0f, 90f))
            .Do(() =>
            {
               // Makes sure the player has a FitBucks before reaching the skip panel: a balance of
               // 0 receives 1, and any positive balance is left as it is.
               if (Wallet.GetAmountOf(CurrencyType.FitBucks) < 1)
               {

                  Rewarder.GiveReward(new CurrencyReward(CurrencyExt.Of<FitBucks>(1), new MoneyInfo("Tutorial", "Leg extension skip")));
               }
            })
            .Until(Presenter.gui.hud.skipPanel.onHide)
            .DoAtFinish(() =>
            {
               if (Wallet.GetAmountOf(CurrencyType.FitBucks) > 0)
               {
                  Rewarder.GiveReward(new CurrencyReward(CurrencyExt.Of<FitBucks>(1), new MoneyInfo("Tutorial", "Leg extension skip")));
               }
            });

         base.Start();
      }

      private void OnEquipmentAssemblyComplete(Equipment equipment, bool b)
      {
         // Ignored unless the sequence is running. Only the tracked equipment's id completes it,
         // and a null on either side is skipped.
         if (IsRunning)
         {
            if(equipment != null && this.equipment != null && equipment.id == this.equipment.id)
               CompleteSequence();
         }
      }

      protected override void CompleteSequence()
      {
         // Clearing the field before the base call makes IsNeeded false, so the sequence is not
         // selected again for the same equipment.
         equipment = null;
         base.CompleteSequence();
      }

      // private ----------------------------------------------------------------------------------

      private void OnEquipmentBirth(Equipment equipment, bool restored)
      {
         // Equipment reported as restored is ignored, as is any whose estate type id is not 3. A
         // match replaces any equipment tracked before.
         if(restored) return;
         if(equipment.estateType.id != 3) return;
         this.equipment = equipment;
         // IsNeeded now holds, so the tutorial logic is asked to re-evaluate which sequences to
         // start.
         Logic.StartNeededSequences();
      }

      private void OnEquipmentDeath(int id)
      {
         // Only the death of the tracked item clears the field.
         if(equipment != null && id == equipment.id)
            equipment = null;

         if (IsRunning)
         {
            CompleteSequence();
         }
      }
   }
}
