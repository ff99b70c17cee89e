/*
 * A CharacterActor with no extra members that requires a NavigationController, one per GameObject.
 */
namespace GalraLio.MyGym.View.Actors
{
    using UnityEngine;

    [RequireComponent(typeof(MyGym.View.NavigationHelpers.NavigationController))]
    [AddComponentMenu("Kingdom/View/Actors/Character Passerby Actor")]
    [DisallowMultipleComponent]
    public class CharacterPasserbyActor : CharacterActor { }
}
