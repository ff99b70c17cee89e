/*
 * Base for handler providers: it holds the injected timeline, config and Xmas logic, and returns
 * the handler the tree should use now.
 */
using GalraLio.MyGym.Modules.Xmas.Logic;
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Modules.Xmas.Tree {
    public abstract class TreeHandlerProvider {
        [Inject] public XmasTimeline Timeline { get; set; }
        [Inject] public XmasConfig XmasConfig { get; set; }
        [Inject] public IXmasLogic XmasLogic { get; set; }
        public abstract TreeHandler GetHandler();
    }
}
