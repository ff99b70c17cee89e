/*
 * Shows who sent a gift. After base Start it writes the sender's name and loads their avatar for
 * the gift's social network. A gift with no sender id leaves both fields unchanged.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Social;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.Modules.Xmas.UI.PopUps
{
    public class FriendGiftMessageView : GiftMessageView
    {
        [SerializeField] [EditorAssigned] protected Text sender;
        [SerializeField] [EditorAssigned] protected Image avatar;

        [Inject]
        public AvatarLoader AvatarLoader { get; set; }

        protected override void Start()
        {
            base.Start();
            FetchGiftInfo();
        }

        private async void FetchGiftInfo()
        {
            if (string.IsNullOrEmpty(Gift.SenderId))
                return;
            sender.text = Gift.SenderName;
            var sprite = await AvatarLoader.GetAvatarAsync(Gift.SocialNetwork, Gift.SenderId);
            // The view can be destroyed during the await; Unity's bool check on the Image then
            // skips the assignment.
            if (avatar)
            {
                avatar.sprite = sprite;
            }
        }
    }
}
