/*
 * Attribute that tags a save component class with the name string passed to its constructor.
 */
using System;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    public class SaveComponentAttribute : Attribute
    {
        public string Name { get; set; }
        
        public SaveComponentAttribute(string name)
        {
            Name = name;
        }
    }
}
