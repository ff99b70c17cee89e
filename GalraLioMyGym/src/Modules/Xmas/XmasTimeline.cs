/*
 * Answers event-phase questions by comparing the injected clock's current time with three config
 * dates: start, soft end and hard end.
 */
namespace GalraLio.MyGym.Modules.Xmas
{
    public class XmasTimeline
	{
		public IDateTime DateTime { get; set; }

		public XmasTimelineConfig Config { get; set; }


		public XmasTimeline(XmasTimelineConfig config)
		{
			Config = config;
		}

		/// <summary>
		/// If the soft end is T and the hard end is T plus seven days, unpacking is open from just
		/// after T through T plus seven days.
		/// </summary>
		public virtual bool ItsTimeToUnpackGifts
			=> DateTime.Now > Config.SoftEndOfEvent && DateTime.Now <= Config.HardEndOfEvent;


		public virtual bool ItsTimeToShowXmasTreeAndSanta
			=> DateTime.Now > Config.StartOfChristmasEvent && DateTime.Now <= Config.HardEndOfEvent;


		/// <summary>
		/// Every window excludes its start time and includes its end time.
		/// </summary>
		public virtual bool ItsTimeToModifyQuestsRewards => DateTime.Now > Config.StartOfChristmasEvent && DateTime.Now <= Config.SoftEndOfEvent;

		public virtual bool ItsTimeToPresentChristmassTreeTutorial => DateTime.Now > Config.StartOfChristmasEvent && DateTime.Now <= Config.SoftEndOfEvent;
		public bool TimeToUnpackGiftsIsOver => DateTime.Now > Config.HardEndOfEvent;
		public bool IsEventStarted => DateTime.Now > Config.StartOfChristmasEvent;
		public bool IsEventEnded => DateTime.Now > Config.HardEndOfEvent;

		public bool ItsTimeToReceiveGifts => DateTime.Now > Config.StartOfChristmasEvent && DateTime.Now <= Config.SoftEndOfEvent;
	}
}
