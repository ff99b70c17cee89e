using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;

namespace GalraLio.MyGym.Logic.Core.Saves.Data
{
    public class SaveModel
    {
        public SerializationHeader Header { get; }

        /// <summary>
        /// Very dynamic on all sides. That's why anyone can append or remove components he needs.
        /// </summary>
        public List<IComponentSave> Components { get; private set; }

        /// <summary>
        ///  If the save was created from a build with a higher version serialization
        ///  </summary>
        public bool CameFromNewBuild => Header.Version > GalraLio.MyGym.Data.Serialization.CurrentVersion;
        
        /// <summary>
        /// The component list is stored as passed, so later changes made through either reference
        /// are shared.
        /// </summary>
        public SaveModel(SerializationHeader header,
            List<IComponentSave> components)
        {
            Header = header;

            Components = components;
        }

        /// <summary>
        /// Light version of most important user data in save.
        /// This save is display information about save data in save manager ui screen.
        /// Call it only when you need light save representation.
        /// </summary>
        public SaveMetaInfo Meta()
        {
            var profile = Components.OfType<ProfileSaveModel>().First();
            return new SaveMetaInfo
            {
                LastSave = Header.SaveTimestamp,
                Exp = profile.data.experience,
                Level = profile.data.level
            };
        }
    }
}
