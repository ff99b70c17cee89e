/*
 * Answers which phase of the Christmas event the current time falls in, by comparing the injected
 * clock with the three configured boundaries. Receiving gifts, changed quest rewards and the tree
 * tutorial run from start to soft end. The tree and Santa show from start to hard end. Unpacking
 * runs from soft end to hard end. Every lower bound is exclusive and every upper bound inclusive.
 */
#region

using GalraLio.MyGym.Core;

#endregion

namespace GalraLio.MyGym.Addons.Xmas
{
    public class XmasTimeline
    {
        public XmasTimeline(XmasTimelineConfig config)
        {
            Config = config;
        }

        /// <summary>
        /// Not set by the constructor, so it must be assigned before any property is read.
        /// </summary>
        public IDateTime DateTime { get; set; }
        public XmasTimelineConfig Config { get; set; }

        /// <summary>
        /// Reads the clock twice, so the two comparisons can see slightly different moments.
        /// </summary>
        public virtual bool ItsTimeToUnpackGifts
        {
            get { return DateTime.Now > Config.SoftEndOfEvent && DateTime.Now <= Config.HardEndOfEvent; } 
        }

        public virtual bool ItsTimeToShowXmasTreeAndSanta
        {
            get { return DateTime.Now > Config.StartOfChristmasEvent && DateTime.Now <= Config.HardEndOfEvent; } 
        }

        public virtual bool ItsTimeToModifyQuestsRewards
        {
            get { return DateTime.Now > Config.StartOfChristmasEvent && DateTime.Now <= Config.SoftEndOfEvent; } 
        }

        public virtual bool ItsTimeToPresentChristmassTreeTutorial
        {
            get { return DateTime.Now > Config.StartOfChristmasEvent && DateTime.Now <= Config.SoftEndOfEvent; }
        }

        /// <summary>
        /// Gives the same result as IsEventEnded: true once the hard end has passed.
        /// </summary>
        public bool TimeToUnpackGiftsIsOver
        {
            get { return DateTime.Now > Config.HardEndOfEvent; }
        }

        public bool IsEventStarted
        {
            get { return DateTime.Now > Config.StartOfChristmasEvent; }
        }

        public bool IsEventEnded
        {
            get { return DateTime.Now > Config.HardEndOfEvent; }
        }
        
        public bool ItsTimeToReceiveGifts
        {
            get { return DateTime.Now > Config.StartOfChristmasEvent && DateTime.Now <= Config.SoftEndOfEvent; }
        }
    }
}
