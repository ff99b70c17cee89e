/*
 * Shows the sender of a gift: on start, unless the sender id is empty, it sets the name label and
 * then awaits the avatar sprite for the gift's network and sender id. Init on the base view must
 * have supplied the gift by then.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.SocialAPI;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.Addons.Xmas.UI.PopUps {
    public class FriendGiftMessageView : GiftMessageView {
        [SerializeField] [EditorAssigned] protected Text sender;
        [SerializeField] [EditorAssigned] protected Image avatar;

        [Inject] public AvatarLoader AvatarLoader { get; set; }
        
        
        protected override void Start() {
            base.Start();
            FetchGiftInfo();
        }

        private async void FetchGiftInfo() {
            if (string.IsNullOrEmpty(Gift.SenderId)) return;

            sender.text = Gift.SenderName;

            Sprite sprite = await AvatarLoader.GetAvatarAsync(Gift.Network, Gift.SenderId);
            // The view may be destroyed during the await; Unity's destroyed-object check then
            // skips the assignment.
            if (avatar)
                avatar.sprite = sprite;
        }
    }
}
