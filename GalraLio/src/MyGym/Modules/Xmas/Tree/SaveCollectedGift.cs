/*
 * PlayMaker state action that, on entering its state, reports a placed gift to the Xmas logic with
 * the FSM's view id and the owner object's world position and Euler rotation.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Modules.Xmas.Logic;
using GalraLio.MyGym.Core.Strange.PlayMaker;

namespace GalraLio.MyGym.Modules.Xmas.Tree {
    public class SaveCollectedGift : InjectableFsmStateAction {
        public FsmInt viewId;

        [Inject] public IXmasLogic XmasLogic { get; set; }

        public override void OnEnter() {
            base.OnEnter();
            XmasLogic.OnGiftPlaced(new GiftPlacingOptions {
                ViewId = viewId.Value,
                Position = Owner.transform.position,
                Rotation = Owner.transform.rotation.eulerAngles,
            });
        }
    }
}
