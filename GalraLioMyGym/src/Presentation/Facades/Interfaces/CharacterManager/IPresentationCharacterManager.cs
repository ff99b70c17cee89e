/*
 * Declares the callback that reports a character's room position and heading by id.
 */
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades.Interfaces.CharacterManager
{
    public delegate void CharacterPositionUpdated(int id, RoomCoordinates position, float heading);
}
