/*
 * Tutorial step that grants currency through the rewarder and then finishes. The amount given is
 * either Amount itself or, with IsGoalAmount set, what the wallet still lacks to reach Amount. A
 * reward is only built and sent when that amount is positive. It carries fixed tutorial spending
 * info.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.Utils;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class AddCurrencyStep : TutorialStep
    {
        public FsmInt Amount;
        [Tooltip("If chosen, Amount is used as goal amount - if user has 30$ and goal amount is $50, he will be given $20, otherwise - all $50")]
        public bool IsGoalAmount;
        public CurrencyType Currency;
        public bool Particles;

        [Inject]
        public IRewarder Rewarder { get; set; }

        [Inject]
        public IWallet Wallet { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            var amount = Amount.Value;
            var realAmount = amount;
            if(IsGoalAmount)
            {
                var currentAmount = Wallet.GetAmountOf(Currency);
                // Example: with Amount 50 and a wallet holding 30, realAmount is 20; with 60 in
                // the wallet it is -10.
                realAmount = amount - currentAmount;
            }

            // Zero or negative amounts skip the rewarder entirely. This happens when the goal is
            // already reached or Amount is not positive.
            if(realAmount <= 0)
            {
                Finish();
                return;
            }
            
            var option = new RewardOptions()
            {
                Reward = new CurrencyReward(realAmount.Of(Currency), new SpendingInfo("Tutorial", "Delivery skip"), false),
            };

            // Without Particles, both the explosion and particle positions are set to
            // OptionalPosition.Empty, replacing whatever RewardOptions set by default.
            if(!Particles)
            {
                option.Explosion = OptionalPosition.Empty;
                option.Particles = OptionalPosition.Empty;
            }

            Rewarder.GiveReward(option);
            Finish();
        }
    }
}
