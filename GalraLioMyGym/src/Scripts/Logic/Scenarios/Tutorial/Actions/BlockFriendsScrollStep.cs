/*
 * Tutorial step that gives the HUD friends button options with scroll locked and activates the
 * button on entry, then finishes at once. On state exit it assigns options with scroll unlocked
 * and deactivates the button.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Rewards;
using static GalraLio.MyGym.View.Sound;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.HUD.Elements;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.Windows.Friends;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class BlockFriendsScrollStep : TutorialStep
    {
        public override void OnEnter()
        {
            base.OnEnter();

            // A fresh options object replaces whatever the button held, so every other option
            // field takes its default value.
            Presenter.gui.hud.Get<FriendsHudButton>().Options = new FriendWindowOptions{LockScroll = true};

            Presenter.SetFriendsButtonActive(true);
            
            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();

            Presenter.gui.hud.Get<FriendsHudButton>().Options = new FriendWindowOptions{LockScroll = false};

            Presenter.SetFriendsButtonActive(false);
        }
    }
}
