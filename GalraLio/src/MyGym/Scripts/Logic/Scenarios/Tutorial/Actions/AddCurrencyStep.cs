/*
 * Grants currency through the rewarder on entering, then finishes. Amount is either added outright
 * or, with IsGoalAmount, treated as a target, so only the shortfall against the wallet is given;
 * nothing is given when that shortfall is zero or less.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.Utils;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
		public class AddCurrencyStep : TutorialStep
		{
				[Inject]
				public IRewarder Rewarder { get; set; }
				[Inject]
				public IWallet Wallet { get; set; }

				public FsmInt Amount;
				[Tooltip("If chosen, Amount is used as goal amount - if user has 30$ and goal amount is $50, he will be given $20, otherwise - all $50")] 
				public bool IsGoalAmount;
				
				public CurrencyType Currency;

				public bool Particles;
				public override void OnEnter()
				{
						base.OnEnter();
						int amount = Amount.Value;
						int difference = amount;
						if (IsGoalAmount)
						{
							int current = Wallet.GetAmountOf(Currency);
							// Example: a goal of 50 with 30 held gives 20; with 60 held the
							// difference is -10, and the check below finishes without a reward.
							difference = amount - current;
						}

						if (difference <= 0)
						{
							Finish();
							return;
						}
						var option = new RewardOptions()
						{
								Reward = new CurrencyReward(difference.Of(Currency), new MoneyInfo("Tutorial", "Delivery skip"),
										false),
						};

						// Without Particles, both effect positions are emptied.
						if (!Particles)
						{
							option.Explosion = OptionalPosition.Empty;
							option.Particles = OptionalPosition.Empty;
						}

						Rewarder.GiveReward(option);

						Finish();
				}
		}
}
