using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Person;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.SportAgency
{
    /// <summary>
    /// A slot of the sport agency where a sportsman is put up for sale: locked until bought,
    /// empty, or holding a sportsman. Once the sale is started the timer runs; when it ends the
    /// sale is complete and waits for the player to claim the money.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class SportAgencySellSlot
    {
        public enum State
        {
            Empty,
            Locked,
            Sell,
        }

        /// <summary>How long a sale takes, in seconds.</summary>
        public const float SellTimeSeconds = 600f;

        public State state = State.Empty;
        public int sportsmanId = PersonData.InvalidId;
        public SportsmanType sportsmanType;
        public string name;
        /// <summary>Runs while the sale is going on; null otherwise.</summary>
        public TimerFloat timer;
        /// <summary>The sale is over and the money can be claimed.</summary>
        public bool complete;

        [JsonIgnore]
        public bool isFree => state == State.Empty;

        /// <summary>Opens a locked slot.</summary>
        public void Unlock()
        {
            if (state == State.Locked)
                state = State.Empty;
        }

        /// <summary>Starts selling the sportsman in the slot.</summary>
        public void Sell()
        {
            timer = new TimerFloat(SellTimeSeconds);
            complete = false;
        }

        /// <summary>Clears the slot after the sale (or when the sportsman is taken back).</summary>
        public void Empty()
        {
            state = State.Empty;
            sportsmanId = PersonData.InvalidId;
            name = null;
            timer = null;
            complete = false;
        }
    }
}
