/*
 * A config property attribute subtype that adds no members of its own.
 */
namespace GalraLio.MyGym.Data.RemoteConfiguration 
{
    public class ConfigJsonPropertyAttribute : ConfigPropertyAttribute
    {

    }
}
