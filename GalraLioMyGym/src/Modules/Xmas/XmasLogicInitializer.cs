/*
 * Logic initializer for the Xmas addon. Prepare tells the injected Xmas logic to prepare itself
 * and then runs the tutorial step; both rely on injection having set these members first.
 */
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Modules.Xmas.Logic;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Modules.Xmas
{
    public class XmasLogicInitializer : ILogicComponentInitializer
    {
        [Inject]
        public IXmasLogic Xmas { get; set; }

        [Inject]
        public XmasTimeline Timeline { get; set; }

        [Inject]
        public GalraLio.MyGym.Logic.Core.Game Game { get; set; }

        [Inject]
        public LogicTutorial LogicTutorial { get; set; }

        public void Prepare()
        {
            Xmas.Prepare();
            AddTutorials();
        }

        private void AddTutorials()
        {
            if (Game.IsInMainMode == false)
            {
                return;
            }
        }
    }
}
