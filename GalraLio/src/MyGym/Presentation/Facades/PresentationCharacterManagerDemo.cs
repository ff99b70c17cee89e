/*
 * Registers a demo character manager component under the Kingdom presentation menu, allowing one
 * per object, with no members beyond its base class.
 */
using UnityEngine;


namespace GalraLio.MyGym.Presentation.Facades
{
	[AddComponentMenu("Kingdom/Presentation/Facades/Presentation Character Manager Demo")]
	[DisallowMultipleComponent]
	public class PresentationCharacterManagerDemo : PresentationCharacterManagerBase
	{
	}
}
