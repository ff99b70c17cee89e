/*
 * A HUD button that offers to skip all visitors for a bucks price and calls SkipAll only after
 * confirmation. Level-up and character-state events only raise a flag. The next LateUpdate then
 * reads the skip cost once, caches it, updates the label and calls TryShow, so several events in
 * one frame cause a single refresh.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Persons.Facade;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class SkipAllHudButton : HudButton
    {
        [SerializeField, EditorAssigned] protected Text value;
        bool            updateCosts;
        /// <summary>
        /// -1 means no cost has been read yet. Until the first refresh, CanBeEnabled asks the
        /// person manager directly; afterwards it uses this cached value, so a cached cost of 0
        /// disables the button.
        /// </summary>
        int             cachedCost = -1;

        [Inject]
        public ILogicPlayerProfile LogicPlayerProfile { get; set; }
        [Inject]
        public ILogicPersonManager LogicPersonManager { get; set; }

        protected override bool CanBeEnabled
        {
            get { return cachedCost >= 0 ? cachedCost > 0 : (LogicPersonManager.skipCostForAllVisitors > 0); }
        }

        protected override void OnClick()
        {
            // The confirmation shows the live cost at click time, not the value cached for the
            // label.
            Gui.confirmWnd.OnCustom(new Cost(Cost.CostType.BucksOnly, LogicPersonManager.skipCostForAllVisitors), Loc.Get("skipAll"),
                                    Loc.Get("skipAllConfirmQuestion"), null, true, null);
            Gui.confirmWnd.OnConfirm = () => { LogicPersonManager.SkipAll(); };
        }

        protected override void Start()
        {
            base.Start();

            LogicPlayerProfile.onLevelUpEvent     += OnLevelUpEvent;
            LogicPersonManager.CharacterStateChangedEvent  += OnCharacterStateChangedEvent;
        }

        void LateUpdate()
        {
            if (updateCosts)
            {
                updateCosts = false;
                cachedCost  = LogicPersonManager.skipCostForAllVisitors;
                value.text  = cachedCost.ToString();
                TryShow();
            }
        }

        void OnLevelUpEvent(int level)
        {
            updateCosts = true;
        }
        void OnCharacterStateChangedEvent(int id, PersonState oldState, PersonState newState)
        {
            updateCosts = true;
        }
    }
}
