/*
 * Keeps the objects that remote configuration is applied to, starting with DataTables.instance
 * added by the constructor.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalraLio.MyGym.Data.RemoteConfiguration
{
    public class ConfigurableProvider : IConfigurableProvider
    {
        private readonly List<object> configurables = new List<object>();
        
        public ConfigurableProvider()
        {
            AddObjectToConfigure(DataTables.instance);   
        }
        
        public IEnumerable<object> Configurables
        {
            get
            {
                // Returns a copy, so a caller's enumeration is unaffected by later
                // AddObjectToConfigure calls.
                return configurables.ToList();
            }
        }

        public void AddObjectToConfigure(object obj)
        {
            configurables.Add(obj);
        }
    }
}
