/*
 * A component implementing IFruitTreeActorEvents with an empty body, one per GameObject.
 */
namespace GalraLio.MyGym.View.Actors.Events
{
    using UnityEngine;

    [AddComponentMenu("Kingdom/View/Actors/Events/Fruit Tree Actor Events Handler")]
    [DisallowMultipleComponent]
    public class FruitTreeActorEvents : MonoBehaviour, IFruitTreeActorEvents
    {

    }
}
