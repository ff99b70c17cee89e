/*
 * Runs DataTables.PostProcess on the container. A container of any other type makes the cast throw
 * InvalidCastException.
 */
using System.Reflection;

namespace GalraLio.MyGym.Data.RemoteConfiguration.PostProcessors
{
    public class TempPostProcessor : IConfigPostProcessor
    {
        public void Process(object container, PropertyInfo pi)
        {
            var containerAsDataTables = (DataTables) container;
            containerAsDataTables.PostProcess();
        }
    }
}
