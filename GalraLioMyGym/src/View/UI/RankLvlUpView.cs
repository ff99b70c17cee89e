using System;
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Window shown when the player reaches a new rank: the rank and its reward, and a claim
    /// button that takes the reward and closes the window.
    /// </summary>
    public class RankLvlUpView : UIBaseView
    {
        public Action OnClaim;

        public override WindowType Type => new WindowTypes.RankLvlUp();

        public int reward { set { genericView.SetText("reward", value.ToString()); } }

        public int rank { set { genericView.SetText("rank", value.ToString()); } }

        protected override void Awake()
        {
            base.Awake();
            if (genericView != null)
            {
                genericView.SetButtonCallback("btnClaim", OnClaimClick);
            }
        }

        private void OnClaimClick()
        {
            OnClaim?.Invoke();
            Hide();
        }
    }
}
