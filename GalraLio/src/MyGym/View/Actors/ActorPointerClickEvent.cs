/*
 * A Unity event whose listeners receive an identifier of type IDType and the pointer event data.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;


namespace GalraLio.MyGym.View.Actors
{
	public class ActorPointerClickEvent<IDType> : UnityEvent<IDType, PointerEventData>
	{

	}
}
