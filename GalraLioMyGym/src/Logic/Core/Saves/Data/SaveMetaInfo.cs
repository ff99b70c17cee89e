/*
 * Summary of one save: player level, experience and last save time.
 */
using System;

namespace GalraLio.MyGym.Logic.Core.Saves.Data
{
    public class SaveMetaInfo
    {
        public int Level { get; set; }
        public int Exp { get; set; }
        public DateTime LastSave { get; set; }
    }
}
