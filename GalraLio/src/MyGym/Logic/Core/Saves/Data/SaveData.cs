/*
 * Wraps a SaveModel with its origin: local, remote or initial. It also reports emptiness and
 * whether the save came from a newer build.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Core.Saves.Data
{
    public abstract class SaveData
    {
        protected SaveData( SaveModel model )
        {
            Model = model;
        }

        public virtual bool IsLocalSave => false;
        public virtual bool IsInitial => false;
        public SaveModel Model { get; set; }
        /// <summary>
        /// IsEmpty is true whenever Model is null. That always holds for InitialSaveData, and also
        /// for a local or remote save given null.
        /// </summary>
        public bool IsEmpty => Model == null;

        /// <summary>
        /// The null check comes first, so an empty save reports false instead of throwing.
        /// </summary>
        public bool SaveCameFromNewerBuild => Model != null && Model.CameFromNewBuild;
    }

    public class LocalSaveData : SaveData
    {
        public LocalSaveData( SaveModel model ) : base( model ) { }

        public override bool IsLocalSave => true;
    }

    public class RemoteSaveData : SaveData
    {
        public RemoteSaveData( SaveModel model ) : base( model ) { }
    }

    public class InitialSaveData : SaveData
    {
        /// <summary>
        /// An initial save never carries a model.
        /// </summary>
        public InitialSaveData() : base( null ) { }

        public override bool IsInitial => true;
    }
}
