/*
 * Builds one instance of each storable kind at construction and keeps them in a map keyed by Id,
 * so lookups by string or by type hand back that shared instance. Null or unregistered ids resolve
 * to Storable.Unknown instead of null. Icons come from the injected ResourcesProvider, which must
 * be set before GetIcon is called.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Content;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Storables {
    public class StorablesFactory {
        /// <summary>
        /// Id to instance, holding one entry per distinct Id; the first registration of an Id wins.
        /// </summary>
        private readonly IDictionary<string, StorableType> map = new Dictionary<string, StorableType>();

        [Inject]
        public IResourcesProvider ResourcesProvider { get; set; }

        /// <summary>
        /// Order matters only for duplicates: if two kinds share an Id, the earlier one stays and
        /// the later one is logged as an error.
        /// </summary>
        public StorablesFactory() {
            Register<Wrench>();
            Register<Brick>();
            Register<Cement>();
            Register<Ruler>();
            Register<Drill>();
            Register<Saw>();
            Register<ProductionHelmet>();
            Register<Ink>();
            Register<Hammer>();
                
            Register<Facades.BottleOfWater>();
            Register<Facades.CyclingHelmet>();
            Register<Facades.ProtectiveJacket>();
            Register<Facades.BoxingGloves>();
            Register<Facades.Kimono>();
            Register<Facades.FightingHelmet>();
            Register<Facades.PingPongRocket>();
            Register<Facades.TennisRocket>();
            Register<Facades.Pelota>();
            Register<Facades.GymnasticsBall>();
            Register<Facades.Hulahoop>();
            Register<Facades.JugglingClub>();
            
            Register<JuiceBar.Apple>();
            Register<JuiceBar.Banana>();
            Register<JuiceBar.Orange>();
            Register<JuiceBar.Coconut>();
            Register<JuiceBar.Grapefruit>();
            Register<JuiceBar.Pineapple>();
            
            Register<JuiceBar.AppleJuice>();
            Register<JuiceBar.BananaJuice>();
            Register<JuiceBar.OrangeJuice>();
            Register<JuiceBar.SkinnyBlast>();
            Register<JuiceBar.BeautyBlast>();
            Register<JuiceBar.SleepySeeds>();
            Register<JuiceBar.FoundationOfYouth>();
            Register<JuiceBar.HormoneHelper>();
        }

        public void Register<T>() where T : StorableType, new() {
            T storableType = new T();
            
            string storableId = storableType.Id;
            // A duplicate Id keeps the existing instance and only logs, so the new instance is
            // dropped without throwing.
            if (map.ContainsKey(storableId)) {
                Debug.LogError($"Storabel with id {storableId} already registered");
            }
            else {
                map[storableId] = storableType;
            }
        }
        
        public StorableType Get(string id) {
            if (id == null) {
                return Storable.Unknown;
            }
            // TryGetValue leaves storableItem null on a miss, which the next line turns into
            // Unknown.
            map.TryGetValue(id, out StorableType storableItem);
            return storableItem ?? Storable.Unknown;
        }

        public StorableType Get<T>() where T : StorableType {
            // Linear scan over all registered instances comparing exact runtime types, so a
            // subclass of T does not match; with no match it returns Unknown.
            return map.Values.FirstOrDefault(type => type.GetType() == typeof(T)) ?? Storable.Unknown;
        }

        public Sprite GetIcon(string id) {
            return ResourcesProvider.GetStorableIcon(id);
        }
    }
}
