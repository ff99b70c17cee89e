/*
 * Decides what a tap on a friend's tree does. The provider starts with a no-icon handler. After
 * injection, during the gift-receiving period, it asks the server whether a gift can go to the gym
 * owner and swaps in the can-give or cannot-give handler. A tap with the can-give handler spawns a
 * gift and calls OnGiftGiven, which switches to the cannot-give handler and sends the gift.
 * GetHandler returns whichever handler is current.
 */
using GalraLio.MyGym.Modules.Xmas.Network;
using GalraLio.MyGym.Modules.Xmas.UI.Windows;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.View.UI;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Modules.Xmas.Tree {
    public class FriendTreeHandlerProvider : TreeHandlerProvider {
        private TreeHandler currentHandler = new WhenNetworkStateUnkownHandler();
        [Inject] public IXmasServerApi ServerApi { get; set; }
        [Inject] public GymOwner GymOwner { get; set; }


        public override TreeHandler GetHandler() {
            return currentHandler;
        }

        [PostConstruct]
        public async void Init() {
            // Outside the receiving period no request is made, so the tree keeps the no-icon
            // handler.
            if (!Timeline.ItsTimeToReceiveGifts) return;
            ApiResponse<GenericResponseStatus, CanGiveGiftResponse> response = await ServerApi.CanGiveGiftToFriend(GymOwner.Owner);

            // On a failed response, or on a status with no case below, the unknown-state handler
            // stays and no icon is shown.
            if (!response.IsOk)
                return;

            switch (response.Result.CanGiveGift) {
                case CanGiveGiftStatus.CanGive:
                    currentHandler = new WhenCanGiveGiftHandler(this);
                    break;
                case CanGiveGiftStatus.AlreadyGivenToday:
                    currentHandler = new WhenCanNotGiveGiftHandler();
                    break;
            }
        }


        public void OnGiftGiven() {
            // The handler is switched before the request is sent, so the next one-second poll in
            // TreeView shows the cannot-give icon without waiting for the server.
            currentHandler = new WhenCanNotGiveGiftHandler();
            ServerApi.GiveGiftToFriend(GymOwner.Owner);
        }
    }

    public class WhenNetworkStateUnkownHandler : TreeHandler {
        public override void TapOnTree() { }

        public override XmasTreeIcon OverheadIconType => XmasTreeIcon.NoIcon;
    }

    public class WhenCanGiveGiftHandler : TreeHandler {
        private readonly FriendTreeHandlerProvider handlerProvider;

       
        public WhenCanGiveGiftHandler(FriendTreeHandlerProvider treeHandlerProvider) {
            handlerProvider = treeHandlerProvider;
        }

        public override void TapOnTree() {
            TreeView.GiveFriendGift();
            handlerProvider.OnGiftGiven();
        }

        public override XmasTreeIcon OverheadIconType => XmasTreeIcon.CanGiveGift;
    }

    public class WhenCanNotGiveGiftHandler : TreeHandler {
        public override void TapOnTree() {
            WindowRequestSignal.Dispatch(new WindowTypes.ChristmasGiftsWarning(), new ChristmasGiftWarningWindowOptions {
                Reason = WarningReason.AlreadyGivenToThisFriend
            });
        }

        public override XmasTreeIcon OverheadIconType => XmasTreeIcon.CanNotGiveGift;
    }
}
