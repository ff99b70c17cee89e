/*
 * Converts between the save model and a JSON object with one fully configured Json.NET serializer,
 * built fresh for every call so both directions share identical settings.
 */
using System.Runtime.Serialization.Formatters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.Core.Saves.Parsers {
    public class SaveParser : ISaveParser {

        public SaveModel FromJson(JObject json) {
            // A null object gives a null model instead of an exception.
            if (json == null) 
                return null;

            var serializer = CreateSerializer();

            var saveModel = json.ToObject<SaveModel>(serializer);

            return saveModel;
        }

        public JObject ToJson(SaveModel saveModel) {
            var serializer = CreateSerializer();
            
            return JObject.FromObject(saveModel, serializer);
        }

        

        private Newtonsoft.Json.JsonSerializer CreateSerializer()
        {
            // The streaming context marks this as file persistence and carries a SaveGameConverter
            // instance that serialization callbacks can read from it.
            var settings = new JsonSerializerSettings {
                ContractResolver = SaveGameContractResolver.Instance,
                Context = new System.Runtime.Serialization.StreamingContext(
                    System.Runtime.Serialization.StreamingContextStates.File
                    | System.Runtime.Serialization.StreamingContextStates.Persistence, 
                    new SaveGameConverter()
                )
            };
            var serializer = Newtonsoft.Json.JsonSerializer.Create(settings);
						// Replaced after Create so the default binder can be wrapped; type names
						// are resolved through the save-game mapping.
						serializer.Binder = new SaveGameSerializationBinder(serializer.Binder, GalraLio.MyGym.Data.Serialization.saveGameTypeMapping);
						serializer.ReferenceResolver = new SimpleReferenceResolver();
            // Json.NET uses the first converter whose CanConvert accepts a type, so this order
            // sets precedence.
            serializer.Converters.Add(new SaveModelConverter());
            serializer.Converters.Add(new CurrencyTypeErrorConverter());
            serializer.Converters.Add(new StringEnumConverter());
            // Auto writes a type name only where the runtime type differs from the declared one,
            // and Simple omits assembly versions.
            serializer.TypeNameHandling = TypeNameHandling.Auto;
            serializer.TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple;
            return serializer;
        }
        
    }
}
