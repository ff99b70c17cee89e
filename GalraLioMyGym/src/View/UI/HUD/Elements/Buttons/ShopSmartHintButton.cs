/*
 * A smart hint that suggests buying equipment. When a selected visitor has a quest objective
 * needing equipment the equipment manager counts as zero, the hint shows that equipment's icon,
 * and a click opens the shop on the Equipment category for that type. It hides on deselection, for
 * non-visitors, for visitors without objectives and whenever any window opens. Subscribe and
 * Unsubscribe pair the static person-selection event with the WindowOpened signal.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	using System.Collections.Generic;
	using JetBrains.Annotations;
	using GalraLio.MyGym.Core;
	using GalraLio.MyGym.Core.Content;
	using GalraLio.MyGym.Core.EventSystem;
	using GalraLio.MyGym.Data.Estate;
	using GalraLio.MyGym.Logic;
	using GalraLio.MyGym.Logic.Currencies;
	using GalraLio.MyGym.Logic.Estate.Facade;
	using GalraLio.MyGym.Logic.Persons;
	using GalraLio.MyGym.Logic.Quests.Visitor;
	using GalraLio.MyGym.Logic.Shop.Facade;
	using GalraLio.MyGym.View.UI.Windows;
	using GalraLio.MyGym.View.UI.WindowTypes;
	using UnityEngine;
	using UnityEngine.UI;
	using ShopWindowOptions = GalraLio.MyGym.View.UI.Windows.ShopWindowOptions;
	using WindowType = GalraLio.MyGym.View.UI.WindowType;

	public class ShopSmartHintButton : SmartHintButton
	{
		[SerializeField, EditorAssigned]
		private Image icon;

        /// <summary>
        /// Set by the last selection that found missing equipment; Init reads it for the icon and
        /// OnClick reads it for the shop filter.
        /// </summary>
        private EstateType estate;
        
        #region Injections

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        [Inject]
        public IResourcesProvider ResourcesProvider { get; set; }

        [Inject]
        public ShoppingProvider ShoppingProvider { get; set; }

        [Inject]
        public Core.Strange.Signals.WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        [Inject]
        public Core.Strange.Signals.WindowOpened WindowOpened { get; set; }
        #endregion Injections

        [UsedImplicitly]
		public override void OnClick()
        {
            this.WindowWithOptionsRequest.Dispatch(new XShop(),
                new ShopWindowOptions() 
                {
                    Category = ShopItemType.Equipment,
                    ShowEstateType = this.estate
                });
        }

        protected override void Subscribe()
        {
            StaticEvent<GalraLio.MyGym.Logic.Persons.Events.SetSelectionEvent.Delegate, Person, bool, bool>.Event += this.OnPersonSelected;
            // The null-conditional skips the subscription when the signal is missing, instead of
            // throwing.
            this.WindowOpened?.AddListener(this.OnWindowOpened);
        }

        private void OnWindowOpened(WindowType windowTypes)
        {
            this.TryHide();
        }

        protected override void Init()
        {
            // The icon is looked up by the estate's localization name id, so estate must already
            // be set when Init runs.
            this.icon.sprite = ResourcesProvider.GetEquipmentIcon(this.estate.locNameId);
        }

        protected override void Unsubscribe()
        {
            StaticEvent<GalraLio.MyGym.Logic.Persons.Events.SetSelectionEvent.Delegate, Person, bool, bool>.Event -= this.OnPersonSelected;
            this.WindowOpened?.RemoveListener(this.OnWindowOpened);
        }

        private void OnPersonSelected(Person person, bool selected, bool focus)
        {
            PersonVisitor visitor = person as PersonVisitor;

            if (visitor == null || !selected)
            {
                this.TryHide();
                return;
            }

            // A visitor with no quest or no objectives list hides the hint.
            List<VisitorQuestObjectiveLogic> objectives = visitor.visitorQuest?.Objectives;
            if (objectives == null)
            {
                this.TryHide();
                return;
            }

            // The first objective whose required equipment count is zero wins, and objectives
            // without an exercise or equipment are skipped. If every required equipment exists,
            // the hint is neither shown nor hidden and keeps its previous state.
            foreach (var objective in objectives)
            {
                EstateType require = objective?.Exercise?.equipment;
                if (require == null)
                {
                    continue;
                }

                //Check if there are none require equipments in the game
                int equipmentCount = this.EquipmentManager.GetEquipmentsCount(require.id);

                if (equipmentCount == 0)
                {
                    this.estate = require;
                    this.TryShow();
                    break;
                }
            }
        }      
    }
}
