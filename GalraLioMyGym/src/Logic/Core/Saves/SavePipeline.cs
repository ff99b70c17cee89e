using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Logic.Core.Saves.Converters;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Core.Saves.Packers;
using GalraLio.MyGym.Logic.Core.Saves.Parsers;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    /// <summary>
    /// Turns the raw bytes of a save into a SaveModel: the bytes are unpacked (ISavePacker), the
    /// JSON is brought to the current serialization version (ISaveConverter) and parsed
    /// (ISaveParser). A save kept as plain JSON text (UTF-8 or UTF-16, like the bundled demo save)
    /// is read as text.
    /// </summary>
    public class SavePipeline
    {
        [Inject] public ISavePacker SavePacker { get; set; }
        [Inject] public ISaveParser SaveParser { get; set; }
        [Inject] public ISaveConverter SaveConverter { get; set; }

        /// <summary>
        /// No data gives SaveParsingResult.Empty; data that cannot be read gives Corrupted.
        /// </summary>
        public async Task<SaveParsingResult> GetSaveModelAsync(ISaveIoReader reader, string key = null)
        {
            byte[] raw;
            try
            {
                raw = await reader.Read(key);
            }
            catch (Exception e)
            {
                Debug.LogError($"Could not read save: {e}");
                return SaveParsingResult.Corrupted;
            }

            if (raw == null || raw.Length == 0)
            {
                return SaveParsingResult.Empty;
            }

            try
            {
                JObject json = Decode(raw);
                json = SaveConverter.ConvertToLatest(json);

                SaveModel model = SaveParser.FromJson(json);
                return model == null ? SaveParsingResult.Corrupted : new SaveParsingResult { SaveModel = model };
            }
            catch (Exception e)
            {
                Debug.LogError($"Could not parse save: {e}");
                return SaveParsingResult.Corrupted;
            }
        }

        public string ToJson(SaveModel model)
        {
            return SaveParser.ToJson(model).ToString(Formatting.Indented);
        }

        /// <summary>
        /// Packed bytes first; bytes that cannot be unpacked but look like JSON text are read as
        /// text.
        /// </summary>
        private JObject Decode(byte[] raw)
        {
            try
            {
                return SavePacker.Unpack(raw);
            }
            catch (Exception) when (IsJsonText(raw))
            {
                return ParseText(raw);
            }
        }

        /// <summary>
        /// True when the bytes start (after an optional byte order mark) with '{' in UTF-8 or
        /// UTF-16 little endian.
        /// </summary>
        private static bool IsJsonText(byte[] raw)
        {
            int i = 0;
            if (raw.Length >= 3 && raw[0] == 0xEF && raw[1] == 0xBB && raw[2] == 0xBF)
                i = 3;
            else if (raw.Length >= 2 && raw[0] == 0xFF && raw[1] == 0xFE)
                i = 2;

            while (i < raw.Length && (raw[i] == ' ' || raw[i] == '\t' || raw[i] == '\r' || raw[i] == '\n' || raw[i] == 0))
                i++;

            return i < raw.Length && raw[i] == '{';
        }

        private static JObject ParseText(byte[] raw)
        {
            bool utf16 = raw.Length >= 2 && (raw[0] == 0xFF && raw[1] == 0xFE || raw[1] == 0);
            Encoding encoding = utf16 ? Encoding.Unicode : Encoding.UTF8;

            using (var reader = new StreamReader(new MemoryStream(raw), encoding, true))
            using (var jsonReader = new JsonTextReader(reader) { DateParseHandling = DateParseHandling.DateTime, DateTimeZoneHandling = DateTimeZoneHandling.Utc })
            {
                return JObject.Load(jsonReader);
            }
        }
    }
}
