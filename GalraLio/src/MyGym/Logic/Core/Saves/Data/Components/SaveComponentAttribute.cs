/*
 * An attribute that tags a save component class with a name string.
 */
using System;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    public class SaveComponentAttribute : Attribute
    {
        public SaveComponentAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
