using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;
using GameStartedData = Logic.FacadesBase.GameStartedData;

namespace GalraLio.MyGym.Logics
{
    /// <summary>
    /// Keeps the logic components of the game scene as they start (LogicComponentStartedSignal):
    /// their persistents are what Saver loads and saves, and they are told when the game has
    /// started. Persistents come in LoadPriority order, highest first, then in start order.
    /// </summary>
    public class LogicGuard : IPersistentsProvider
    {
        [Inject] public LogicComponentStartedSignal LogicComponentStartedSignal { get; set; }

        private readonly List<LogicComponent> components = new List<LogicComponent>();
        private readonly List<IPersistent> persistents = new List<IPersistent>();
        private bool started;
        private GameStartedData startedData;

        public List<IPersistent> Persistents =>
            persistents.Select((persistent, index) => (persistent, index))
                       .OrderByDescending(p => (int)p.persistent.LoadPriority)
                       .ThenBy(p => p.index)
                       .Select(p => p.persistent)
                       .ToList();

        public void Init()
        {
            LogicComponentStartedSignal.AddListener(OnLogicComponentStarted);
        }

        public void OnGameStarted(GameStartedData data)
        {
            started = true;
            startedData = data;

            foreach (var component in components.ToList())
            {
                component.OnGameStarted(data);
            }
        }

        public void OnGameStarted(bool isInitial)
        {
            OnGameStarted(new GameStartedData(isInitial, null));
        }

        /// <summary>
        /// A component that starts after the game has started is told so right away.
        /// </summary>
        private void OnLogicComponentStarted(LogicComponent component)
        {
            if (components.Contains(component))
            {
                return;
            }

            components.Add(component);

            if (component is IPersistent persistent)
            {
                persistents.Add(persistent);
            }

            if (component is IPersistentMulti multi && multi.Persistents != null)
            {
                persistents.AddRange(multi.Persistents.Where(p => p != null && !persistents.Contains(p)));
            }

            if (started)
            {
                component.OnGameStarted(startedData);
            }
        }
    }
}
