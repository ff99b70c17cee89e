using System.Collections.Generic;

namespace GalraLio.MyGym.Core.Collections
{
    /// <summary>
    /// A dictionary keyed by int that can propose a key not yet in use: the next one above the
    /// largest positive key for objects that are saved, or a free negative one for objects that
    /// live only for the session.
    /// </summary>
    public class AutoKeyIntDictionary<TValue> : Dictionary<int, TValue>
    {
        /// <summary>
        /// -1 is the "no id" value of the game's data (PersonData.InvalidId, EquipmentData.InvalidId),
        /// so it is never proposed.
        /// </summary>
        private const int NoKey = -1;

        public AutoKeyIntDictionary(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// One more than the largest key in use, or 0 when there is none. Keys freed by Remove are
        /// not handed out again while a larger key exists, so an id kept elsewhere keeps pointing
        /// at nothing rather than at a newer object.
        /// </summary>
        public int ProposeKey()
        {
            int max = NoKey;
            foreach (var key in Keys)
                if (key > max)
                    max = key;
            return max + 1;
        }

        /// <summary>
        /// The first negative key not in use, counting down from the one below -1.
        /// </summary>
        public int ProposeNegativeKeyAtFirst()
        {
            int key = NoKey - 1;
            while (ContainsKey(key))
                key--;
            return key;
        }
    }
}
