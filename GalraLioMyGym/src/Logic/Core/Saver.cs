/*
 * Restores game state from a save into every persistent object in LogicGuard's list, and builds a
 * new save from that same list. Loading runs in phases, and each phase finishes for every
 * persistent before the next one starts. First each persistent gets OnPreLoad. An initial save
 * then gets default data and OnLoadSkipped. Any other save gets its components injected, then
 * OnLoaded, then OnPostLoad with the time elapsed since the save's timestamp. CreateSave asks the
 * shared SaveInjector for one component per persistent and stamps the result with the current UTC
 * time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logics;

namespace GalraLio.MyGym.Logic.Core
{
    public class Saver : ISaver
    {
        private readonly SaveInjector saveInjector = new SaveInjector();

        [Inject] public LogicGuard LogicGuard { get; set; }
        [Inject] public IDateTime DateTime { get; set; }


        public void LoadFromSave(SaveData saveData)
        {
            List<IPersistent> persistents = LogicGuard.Persistents;

            foreach (IPersistent persistent in persistents)
            {
                persistent.OnPreLoad();
            }


            if (saveData.IsInitial)
            {
                InitialStartSequence(persistents);
            }
            else
            {
                UsualSequence(saveData, persistents);
            }
        }

        private void UsualSequence(SaveData saveData, List<IPersistent> persistents)
        {
            foreach (IPersistent persistent in persistents)
            {
                // If injection fails, the persistent falls back to its default data and only a
                // warning is logged, so the OnLoaded and OnPostLoad phases still run for it.
                if (!saveInjector.TryInjectSaves(saveData.Result.Components, persistent))
                {
                    Debug.LogWarning($"Could not insert into {persistent}");
                    persistent.InitDefaultData();
                }
            }

            foreach (IPersistent persistent in persistents)
            {
                persistent.OnLoaded(true);
            }


            // Offline time, for example a save stamped 10:00 UTC and loaded at 12:30 UTC gives 2.5
            // hours.
            TimeSpan timePassed = DateTime.UtcNow - saveData.Result.Header.SaveTimestamp;


            foreach (IPersistent persistent in persistents)
            {
                // UtcNow is read again on each iteration, so the "now" passed in can be slightly
                // later than the one used for timePassed.
                persistent.OnPostLoad(timePassed, DateTime.UtcNow);
            }
        }

        private static void InitialStartSequence(IEnumerable<IPersistent> persistents)
        {
            foreach (IPersistent persistent in persistents)
            {
                persistent.InitDefaultData();
            }

            foreach (IPersistent persistent in persistents)
            {
                persistent.OnLoadSkipped();
            }
        }

        public SaveData CreateSave()
        {
            var header = new SerializationHeader(DateTime.UtcNow);

            // Components come out in the same order as LogicGuard.Persistents, one per persistent.
            List<IComponentSave> saveComponents = LogicGuard.Persistents
                                                            .Select(persistent => saveInjector.GetSave(persistent))
                                                            .ToList();

            var saveModel = new SaveModel(header, saveComponents);
            return new LocalSaveData(saveModel);
        }
    }
}
