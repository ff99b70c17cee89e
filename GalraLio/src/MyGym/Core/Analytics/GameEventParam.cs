/*
 * Holds one analytics parameter, a name paired with any boxed value and an optional event key, and
 * prints it as "name = value".
 */
namespace GalraLio.MyGym.Core.Analytics {
    public struct GameEventParam {
        public enum EnumEventKeys {
            None = 0,
            SportClubUnlock
        }

        public string paramName;
        public object value;
        public EnumEventKeys eventKey;

        /// <summary>
        /// Leaves eventKey at None, the default used when no key is given.
        /// </summary>
        public GameEventParam(string paramName, object value) {
            this.paramName = paramName;
            this.value = value;
            this.eventKey = EnumEventKeys.None;
        }

        public GameEventParam(string paramName, object value, EnumEventKeys eventKey) {
            this.paramName = paramName;
            this.value = value;
            this.eventKey = eventKey;
        }

        public override string ToString() {
            // eventKey is not printed, so ("level", 3) gives "level = 3", and a null value gives
            // "level = ".
            return $"{paramName} = {value}";
        }
    }
}
