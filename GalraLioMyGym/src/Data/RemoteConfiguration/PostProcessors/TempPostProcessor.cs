/*
 * Casts the container to DataTables and runs its PostProcess, ignoring the property info.
 */
using System.Reflection;

namespace GalraLio.MyGym.Data.RemoteConfiguration.PostProcessors
{
    public class TempPostProcessor : IConfigPostProcessor
    {
        public void Process(object container, PropertyInfo pi)
        {
            var dataTables = (DataTables)container;
            dataTables.PostProcess();
        }
    }
}
