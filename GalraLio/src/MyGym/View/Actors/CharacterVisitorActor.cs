/*
 * Adds no members to CharacterActor; its attributes allow one per GameObject, add an editor menu
 * entry and require a NavigationController.
 */
using GalraLio.MyGym.View.NavigationHelpers;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors {
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Actors/Character Visitor Actor")]
    [RequireComponent(typeof(NavigationController))]
    // Визуальный объект, представляющий Посетителя Зала или Мега-Зала
    public class CharacterVisitorActor : CharacterActor {
    }
}
