/*
 * A CharacterActor with no extra members that requires a NavigationController, one per GameObject.
 */
namespace GalraLio.MyGym.View.Actors
{
    using UnityEngine;

    [AddComponentMenu("Kingdom/View/Actors/Character Trainer Actor")]
    [RequireComponent(typeof(MyGym.View.NavigationHelpers.NavigationController))]
    [DisallowMultipleComponent]
    public class CharacterTrainerActor : CharacterActor { }
}
