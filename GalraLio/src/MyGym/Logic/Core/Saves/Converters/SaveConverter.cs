/*
 * Upgrades a save's JSON by running it through a fixed, ordered list of incremental converters,
 * applying each one only if it accepts the JSON. The object is changed in place and returned; null
 * input returns null.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    public class SaveConverter : ISaveConverter
    {
        /// <summary>
        /// Order matters, because each converter checks the JSON as earlier converters left it.
        /// </summary>
        private readonly List<IncrementalSaveConverter> converters = new List<IncrementalSaveConverter>
        {
            new SaveFromNewVersionConverter(),
            new WalletExtractor(),
            new ShopSaveDivider()
        };

        public JObject ConvertToLatest(JObject json)
        {
            if (json == null)
                return null;

            foreach (IncrementalSaveConverter converter in converters)
            {
                if (converter.CanConvert(json))
                {
                    converter.Convert(json);
                }
            }

            return json;
        }
    }
}
