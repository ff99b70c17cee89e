/*
 * Keeps a list of objects for remote configuration, seeded in the constructor with
 * DataTables.instance; AddObjectToConfigure appends more, and Configurables hands out a ToList
 * snapshot rather than the live list.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data.RemoteConfiguration;

namespace GalraLio.MyGym.Data
{
   public class ConfigurableProvider : IConfigurableProvider
   {
      public IEnumerable<object> Configurables => configurables.ToList(); 
       
      private readonly List<object> configurables = new List<object>();

      public ConfigurableProvider()
      {
         AddObjectToConfigure(DataTables.instance);
      }

      public void AddObjectToConfigure(object obj)
      {
         configurables.Add(obj);
      }
   }
}
