/*
 * Reads and writes CurrencyType as strings, and falls back to CurrencyType.None when a value
 * cannot be read.
 */
using Newtonsoft.Json.Converters;
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.Utils
{
    public class CurrencyTypeErrorConverter : DefaultOnErrorConverter<CurrencyType>
    {
        protected override CurrencyType ErrorValue => CurrencyType.None;
        protected override Newtonsoft.Json.JsonConverter DefaultConverter => new StringEnumConverter();
    }
}
