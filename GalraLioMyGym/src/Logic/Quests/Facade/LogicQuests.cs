/*
 * Hosts the quest subsystems. PreStart creates the equipment selector, the visitor, daily and
 * juice quest managers and the daily bonus, and injects dependencies into the persistent ones.
 * Start starts them and CleanUp tears them down. Quests needing per-frame time updates register
 * through static subscribe events, and Update ticks each registered one. Persistents exposes the
 * four saveable managers through IPersistentMulti.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.DailyBonus;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Statistics;
using GalraLio.MyGym.Presentation.Facades;

namespace GalraLio.MyGym.Logic.Quests.Facade
{
    public class LogicQuests : LogicComponent<PresentationQuests, LogicQuests>, IPersistentMulti
    {
        private StatisticsLogic             statistics;
        private IPersistent[]               persistentInterfaces;
        /// <summary>
        /// Quests ticked on every Update; the list is filled and emptied only through the static
        /// subscribe events.
        /// </summary>
        private List<IBaseQuestLogicTime> questTimers = new List<IBaseQuestLogicTime>();
        public ExerciseEquipSelector        exerciseEquipSelector { get; private set; }
        public VisitorQuestsManager         visitorQuests         { get; private set; }
        public DailyQuestManager            DailyQuests           { get; private set; }
        public JuiceQuestManager            juiceQuests           { get; private set; }
        public DailyBonusLogic              DailyBonus            { get; private set; }
        public IPersistent[]                Persistents
        {
            get { return persistentInterfaces; }
        }

        protected override void PreStart()
        {
            exerciseEquipSelector = new ExerciseEquipSelector();
            visitorQuests         = new VisitorQuestsManager();
            juiceQuests           = new JuiceQuestManager();
            DailyQuests           = new DailyQuestManager();
            DailyBonus            = new DailyBonusLogic();

            // The selector and the statistics object are left out of this array.
            persistentInterfaces = new IPersistent[]
            {
                visitorQuests,   
                DailyQuests,    
                DailyBonus,
                juiceQuests
            };

            foreach (IPersistent persistent in Persistents)
            {
                // Each manager's injected dependencies are set here, before its Start is called
                // from Start.
                Binder.injector.Inject(persistent, false);
            }

            statistics = new StatisticsLogic();

            // Removed again in CleanUp, because a static event would otherwise keep this instance
            // referenced.
            StaticEvent<Events.SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event += OnSubscribeTimeUpdate;
            StaticEvent<Events.UnSubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event += OnUnSubscribeTimeUpdate;
        }

        protected override void Start()
        {
            base.Start();

            DailyQuests.Start();
            visitorQuests.Start();
            juiceQuests.Start();
            DailyBonus.Start();
        }

        protected override void CleanUp()
        {
            base.CleanUp();

            StaticEvent<Events.SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event -= OnSubscribeTimeUpdate;
            StaticEvent<Events.UnSubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event -= OnUnSubscribeTimeUpdate;

            // Persistents returns null after this point.
            persistentInterfaces = null;

            juiceQuests.OnDestroy();
            juiceQuests = null;

            visitorQuests.OnDestroy();
            visitorQuests = null;

            statistics.Destroy();
            statistics = null;

            DailyQuests.OnDestroy();
            DailyQuests = null;

            DailyBonus.Destroy();
            DailyBonus = null;
        }

        protected override void Update()
        {
            base.Update();

            // An index loop does not throw if the list changes during the loop, as a foreach
            // enumerator would.
            for (int i = 0; i < questTimers.Count; i++)
                questTimers[i].UpdateTime();
        }

        private void OnSubscribeTimeUpdate(IBaseQuestLogicTime quest)
        {
            // Rejects a quest that is already listed, so each quest is ticked at most once per
            // Update.
            foreach (var question in questTimers)
            {
                if (question == quest)
                {
                    Debug.LogError("trying to add quest second time");
                    return;
                }
            }

            questTimers.Add(quest);
        }

        private void OnUnSubscribeTimeUpdate(IBaseQuestLogicTime quest)
        {
            // Returns right after Remove, so the foreach never advances over the changed list,
            // which would throw.
            foreach (var question in questTimers)
            {
                if (question == quest)
                {
                    questTimers.Remove(question);
                    return;
                }
            }

            // Logged when the quest was never registered or has already been removed.
            Debug.LogError("Can't unsubscribe");
        }
    }
}
