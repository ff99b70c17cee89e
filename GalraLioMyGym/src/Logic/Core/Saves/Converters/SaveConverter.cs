/*
 * Upgrades a parsed save JObject in place by passing it through an ordered chain of single-step
 * converters. Each converter decides for itself through CanConvert whether the save qualifies, and
 * then mutates the same object. The returned object is the input instance, and a null input gives
 * null.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    public class SaveConverter : ISaveConverter
    {
        /// <summary>
        /// The list order sets the order of steps: the shown converters accept versions 20, 21, 22,
        /// 23 and 24 in turn, so they sit in ascending order. SaveFromNewVersionConverter comes
        /// first, so a save from a newer version is reduced to its header before any other step
        /// looks at it.
        /// </summary>
        private readonly List<IncrementalSaveConverter> converters =
            new List<IncrementalSaveConverter>
            {
                new SaveFromNewVersionConverter(),
                new WalletExtractor(),
                new ShopSaveDivider(),
                new NewContentSaveConverter(19,20),
                new RoomBlocksConverter(),
                new DefaultWallProcessor(),
                new PlatinumCurrencyExtractor(),
                new StorageExtractor(),
                new SpiralIndexRemover(),
                new NewContentSaveConverter(25,26),
                new ExperienceToFractionalConverter(),
                new DailyTypeConvertor()
            };
        
        public JObject ConvertToLatest(JObject json)
        {
            if (json == null)
            {
                return null;
            }

            foreach (var converter in converters)
            {
                if (converter.CanConvert(json))
                {
                    converter.Convert(json);
                }
            }

            return json;
        }

        public JObject ConvertTo(int version, JObject json)
        {
            if (json == null)
            {
                return null;
            }

            // Only converters whose GoalVersion is at most the target take part. For example,
            // ConvertTo(22) keeps RoomBlocksConverter (21) and DefaultWallProcessor (22) but skips
            // PlatinumCurrencyExtractor (23). SaveFromNewVersionConverter only takes part when the
            // target is above CurrentVersion.
            foreach (var converter in converters.Where(converter => converter.GoalVersion <= version))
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
