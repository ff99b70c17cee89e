/*
 * Turns time spent offline into idle coins for trainers and manages the resulting reward. On game
 * start in main mode, LogicIdleTrainer measures the gap since the last save and gets the total
 * from IdleTrainerSavePostProcessor. It stores the total in RewardCoins and OfflineDuration and
 * saves it with the rewarder as a delayed reward. GiveReward claims that reward, while
 * GiveMultiplierReward, which the FitBucks path calls after paying, replaces it with a multiplied
 * amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using UnityEngine;

namespace GalraLio.MyGym.Trainers.Idle.Logic
{
  public sealed class IdleTrainerSavePostProcessor
  {
    private readonly TrainerIdleReward _trainerIdleReward;

    public IdleTrainerSavePostProcessor(TrainerIdleReward trainerIdleReward) {
      _trainerIdleReward = trainerIdleReward;
    }

    public int? GetIdleTrainerCoins(IEnumerable<IPersonTrainerInfo> trainers, TimeSpan offlineDuration) {
      var trainersList = trainers.ToList();
      // An empty trainer list gives null rather than 0, so callers see it as no reward.
      if (!trainersList.Any())
        return null;

      // The sum is nullable: adding a null per-trainer result makes the whole sum null. Every
      // trainer gets the same offlineDuration, so either all pass the threshold or the total is
      // null.
      int? sum = 0;
      foreach (var trainer in trainersList) {
        sum += GetIdleTrainerCoins(trainer, offlineDuration);
      }

      return sum;
    }

    public int? GetIdleTrainerCoins(IPersonTrainerInfo trainer, TimeSpan offlineDuration) {
      if (offlineDuration.TotalSeconds < _trainerIdleReward.MinimumThresholdInSeconds)
        return null;

      // The duration is capped at the hard limit and converted to minutes. Example: a 3600 s limit
      // and 90 min offline give 60 min; with coefficient 1.5, level 4 and power 0.5, 1.5·4·√60 ≈
      // 46.48, which rounds up to 47.
      var durationInMinutes = Mathf.Min((float)offlineDuration.TotalMinutes, _trainerIdleReward.HardLimitDurationInSeconds / 60f);
      return (int)Math.Ceiling(_trainerIdleReward.CoinsAmountCorrectionCoefficient * trainer.level * Mathf.Pow(durationInMinutes, _trainerIdleReward.CoinsAmountPowerCoefficient));
    }
  }

  public sealed class LogicIdleTrainer : GalraLio.MyGym.Logic.FacadesBase.LogicComponent
  {
    private const string _spendingType = "TrainerIdleReward";
    private const string _spendingItemId = "IdleReward";

    [Inject]
    public IDateTime DateTime { private get; set; }

    [Inject]
    public GalraLio.MyGym.Logic.Trainers.Facade.LogicTrainers LogicTrainers { private get; set; }

    [Inject]
    public Data.DataTables DataTables { private get; set; }

    [Inject]
    public GalraLio.MyGym.Logic.Core.Game Game { private get; set; }

    [Inject]
    public GalraLio.MyGym.Logic.Rewards.IRewarder Rewarder { private get; set; }

    [Inject]
    public GalraLio.MyGym.Logic.Shop.Facade.LogicAdvertisements LogicAdvertisements { private get; set; }

    [Inject]
    public GalraLio.MyGym.Logic.PlayerProfile.IPlayerProfileManager PlayerProfile { private get; set; }

    public TrainerIdleReward Configs => DataTables.trainerIdleReward;

    public IEnumerable<GalraLio.MyGym.Logic.Persons.PersonTrainer> Trainers => LogicTrainers?.Trainers;

    /// <summary>
    /// Holds the id returned by SaveDelayReward; the claim and multiplier calls find the saved
    /// reward by it.
    /// </summary>
    private string _delayRewardId = string.Empty;

    private string Placement => DataTables.RewardedVideosPlacements.IdleTrainerReward.PlacementStr;

    private bool _giveMultiplierReward = false;

    public int? RewardCoins { get; private set; }

    public TimeSpan? OfflineDuration { get; private set; }

    public bool IsRewardedVideoAvailable() => LogicAdvertisements.IsRewardedVideoAvailable(Placement);

    public bool ShowRewardedVideo(Action<bool> callback) => LogicAdvertisements.ShowRewardedVideo(callback, Placement);

    public override void OnGameStarted(global::Logic.FacadesBase.GameStartedData startedData) {
      base.OnGameStarted(startedData);

      if (!Game.IsInMainMode)
        return;

      if (startedData == null || !startedData.LastSaveDate.HasValue) {
        return;
      }

      var postProcessor = new IdleTrainerSavePostProcessor(Configs);
      var offlineDuration = DateTime.UtcNow - startedData.LastSaveDate.Value;
      var coins = postProcessor.GetIdleTrainerCoins(Trainers, offlineDuration);
      // Null means no trainers or too short an absence. RewardCoins then stays null, which makes
      // the show-window command return without showing anything.
      if (coins == null) {
        Debug.Log($"Idle Trainer, can't give reward, offline duration ='{offlineDuration}'");

        return;
      }

      RewardCoins = coins.Value;
      OfflineDuration = offlineDuration;

      Debug.Log($"Idle Trainer,give reward, offline duration ='{offlineDuration}', reward = '{coins}'");

      _delayRewardId = Rewarder.SaveDelayReward(new GalraLio.MyGym.Logic.Rewards.Types.CurrencyReward(new GalraLio.MyGym.Logic.Currencies.Coins(RewardCoins.Value), new Core.Analytics.SpendingInfo(_spendingType, _spendingItemId)));
    }

    public bool MultiplierRewardWithFitBucks() {
      // Charges Configs.FitBucksCost in FitBucks. The multiplier is granted only when the spend
      // succeeds, and the return value tells the caller whether it did.
      var success = PlayerProfile.SpendMoney(new GalraLio.MyGym.Logic.Shop.Items.ItemPrice(GalraLio.Utils.CurrencyExt.Of<GalraLio.MyGym.Logic.Currencies.FitBucks>(Configs.FitBucksCost), 0), new Core.Analytics.SpendingInfo(_spendingType, "MultiplierTrainerIdleReward"));

      if (success) {
        GiveMultiplierReward();
      }

      return success;
    }

    public void GiveMultiplierReward() {
      if (RewardCoins == null)
        return;

      // The multiplied amount is paid only when the delayed reward could be removed, so it
      // replaces the base amount instead of adding to it.
      var coins = RewardCoins * Configs.MultiplyCoefficient;
      if (!Rewarder.RemoveDelayReward(_delayRewardId))
        return;

      Rewarder.GiveReward(new GalraLio.MyGym.Logic.Rewards.Types.CurrencyReward(new GalraLio.MyGym.Logic.Currencies.Coins((int)coins.Value), new Core.Analytics.SpendingInfo(_spendingType, _spendingItemId)));
    }

    public void GiveReward(bool immediately) {
      // The stored id selects the saved coins, and the immediately flag is passed through to the
      // rewarder.
      Rewarder.TryGiveDelayReward(_delayRewardId, immediately);
    }

    public string GetMaxReward(IPersonTrainerInfo trainerInfo) {
      // Using the hard limit as the duration makes the cap the active bound, which gives the
      // largest reward a trainer of this level can earn.
      var offlineDuration = TimeSpan.FromSeconds(Configs.HardLimitDurationInSeconds);
      var postProcessor = new IdleTrainerSavePostProcessor(Configs);
      var coins = postProcessor.GetIdleTrainerCoins(trainerInfo, offlineDuration);

      return $"{coins} / {View.PrintHelper.GetTimeString(offlineDuration)}";
    }
  }
}
