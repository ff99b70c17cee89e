/*
 * Two-state switch for whether saving is enabled.
 */
namespace GalraLio.MyGym.Logic.Serialization
{
	public enum SaveBehaviour
	{
		SaveDisabled,
		SaveEnabled
	}
}
