/*
 * Name-value pair for multi-parameter game events. A default instance has both fields null, and
 * FirstOrDefault lookups return that default when no name matches.
 */
namespace GalraLio.MyGym.Core.Analytics
{
    public struct GameEventParam
    {
        public string paramName;
        public object value;

        public GameEventParam(string paramName, object value)
        {
            this.paramName = paramName;
            this.value = value;
        }
        
        public override string ToString()
        {
            return $"{paramName} = {value}";
        }
    }
}
