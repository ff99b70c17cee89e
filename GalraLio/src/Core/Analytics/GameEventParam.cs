namespace Core.Analytics {

    public struct GameEventParam {

        public string paramName;
        public object value;


        public GameEventParam(string paramName, object value) {
            this.paramName = paramName;
            this.value = value;
        }

        public override string ToString() {
            // A pair (level, 3) prints "level = 3;"; a null value prints empty.
            return string.Format("{0} = {1};", paramName, value);
        }
    }
}
