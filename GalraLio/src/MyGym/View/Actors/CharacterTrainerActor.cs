/*
 * Adds no members to CharacterActor; its attributes allow one per GameObject, add a menu entry and
 * require a NavigationController.
 */
using GalraLio.MyGym.View.NavigationHelpers;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors {
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Actors/Character Trainer Actor")]
    [RequireComponent(typeof(NavigationController))]
    // Визуальный объект, представляющий Тренера в Мега-Зале
    public class CharacterTrainerActor : CharacterActor {
    }
}
