/*
 * Describes a special offer: id, type, view id, priority, trigger conditions, a time limit, and a
 * version range. The enums list where offers come from and the states an offer can be in.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Common.Triggers;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    public enum OfferType
    {
        Generic,
        Promo,
        Season,
        UnityPromo,
        Remote,
    }

    public enum SpecialOfferState
    {
        Waiting,
        Activated,
        Purchased,
        Outdated,
        Suspended
    }

    public interface ISpecialOfferInfo
    {
        string Id { get; }
        OfferType Type { get; }
        string ViewId { get; }
        int Priority { get; }
        List<Trigger> Conditions { get; }
        TimeTrigger Limit { get; }
        /// <summary>
        /// The version bounds are plain strings, so how they are compared is up to whoever reads
        /// this info.
        /// </summary>
        string MinVersion { get; }
        string MaxVersion { get; }
    }
}
