/*
 * Holds the player's Xmas gift state in one save model. Gifts move through it in stages: daily and
 * friend gifts wait in AvailableGifts, placing one turns the first waiting gift into a GiftBox in
 * Gifts, and unpacking removes the topmost box, counts it, signals the view and grants the reward
 * for that count. Placing and unpacking schedule a save on this frame; adding friend or daily
 * gifts does not. XmasConfig.GiftsLimit is checked only against placed boxes, not waiting ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Serialization;

namespace GalraLio.MyGym.Modules.Xmas.Logic
{
    public class XmasLogic : LogicComponent, IPersistent<XmasSaveModel>, IXmasLogic
    {
        private readonly GiftRewardGenerator rewardGenerator = new GiftRewardGenerator();

        /// <summary>
        /// Replaced wholesale by Deserialize, so never cache a reference to it.
        /// </summary>
        private XmasSaveModel data = new XmasSaveModel();

        [Inject] public IRewarder Rewarder { get; set; }
        [Inject] public IDateTime DateTime { get; set; }
        [Inject] public XmasConfig XmasConfig { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public GiftRemoved GiftRemovedSignal { get; set; }

        public bool PlayerHasSomeGiftsToUnpack => GiftsToUnpackRemaining > 0;

        public int GiftsToUnpackRemaining => data.Gifts.Count;

        public void GiveGiftReward()
        {
            if (!data.Gifts.Any()) return;
            // The counter is incremented before the reward lookup, so the first gift unpacked uses
            // table entry 1.
            data.GiftsOpened++;
            // Takes the highest box. Max returns a y that exists in the list, so First always
            // finds a match, and ties go to the earliest box. Example: for y values 0, 0.5 and 1,
            // the box at 1 is removed.
            var topGiftPosition = data.Gifts.Max(box => box.Position.y);
            var giftForRemove = data.Gifts.First(box => Math.Abs(box.Position.y - topGiftPosition) < 0.0001f);
            data.Gifts.Remove(giftForRemove);
            // Dispatched after the box is gone from the data; GiftRemover finds the matching view
            // by the box's position.
            GiftRemovedSignal.Dispatch(giftForRemove);
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            Rewarder.GiveReward(rewardGenerator.GetReward(data.GiftsOpened, PlayerProfile.level));
        }

        public void OnGiftPlaced(GiftPlacingOptions options)
        {
            // Does nothing if no gift is waiting or the placed boxes already reach the limit. The
            // options' IsDailyGift is not read; the waiting gift's own flag decides.
            if (!data.AvailableGifts.Any() ||
                data.Gifts.Count >= XmasConfig.GiftsLimit) return;
            var giftToGive = data.AvailableGifts.First();
            data.Gifts.Add(new GiftBox
            {
                Position = options.Position,
                Rotation = options.Rotation,
                ViewId = options.ViewId
            });
            // Rebuilds the list without every entry sharing the placed gift's Id.
            data.AvailableGifts = data.AvailableGifts.Where(gift => gift.Id != giftToGive.Id).ToList();
            if (giftToGive.IsDailyGift)
            {
                // The daily timestamp is set when the daily gift is placed, not when it is
                // created, and CheckDailyGift compares against it.
                data.LastFreeGiftTime = DateTime.Now;
            }

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }

        public void OnFriendsGiftArrived(Gift gift)
        {
            // A friend gift is dropped, not queued, when placed boxes are at the limit.
            if (data.Gifts.Count >= XmasConfig.GiftsLimit) return;
            data.AvailableGifts.Add(gift);
        }

        public List<GiftPlacingOptions> GetAllCollectedGifts() =>
            data.Gifts.Select(gift => new GiftPlacingOptions(gift)).ToList();

        public List<Gift> GetAvailableGifts() => data.AvailableGifts.ToList();

        public override void OnGameStarted(global::Logic.FacadesBase.GameStartedData startedData)
        {
            CheckDailyGift();
        }

        /// <summary>
        /// Adds a daily gift only if none was placed today, none is already waiting and placed
        /// boxes are under the limit.
        /// </summary>
        private void CheckDailyGift()
        {
            var lastFreeGiftTime = data.LastFreeGiftTime;
            // Only the day of year is compared, not the year. A never-set timestamp holds
            // DateTime's default, whose DayOfYear is 1.
            if (lastFreeGiftTime.DayOfYear == DateTime.Now.DayOfYear)
            {
                return;
            }

            // Keeps at most one daily gift waiting at a time.
            var dailyGiftExists = data.AvailableGifts.Any(gift => gift.IsDailyGift);
            if (dailyGiftExists)
            {
                return;
            }

            if (data.Gifts.Count >= XmasConfig.GiftsLimit)
            {
                return;
            }

            data.AvailableGifts.Add(new Gift
            {
                IsDailyGift = true
            });
        }

        #region serialization

        public Priority LoadPriority => Priority.Simple;

        public void OnPreLoad()
        {
        }

        public void OnLoaded(bool success)
        {
        }

        public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
        }

        public void OnLoadSkipped()
        {
        }

        public void InitDefaultData()
        {
        }

        public XmasSaveModel Serialize() => data;

        /// <summary>
        /// Takes the loaded model as-is and always reports success.
        /// </summary>
        public bool Deserialize(XmasSaveModel obj)
        {
            data = obj;
            return true;
        }

        #endregion
    }
}
