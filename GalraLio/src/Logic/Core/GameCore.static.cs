/*
 * Static accessors that let code without a core reference read game state through the instance
 * field set in Awake. Most of them log an error and return a fallback when there is no instance.
 * The fallback is 0 for room stage and style, 1 for level, storage, sportsmen and daily bonus day,
 * and false for tree availability.
 */
using System.Collections.Generic;
using Data;
using Data.Estate;
using Data.Estate.Static;
using Logic.Rooms;
using UnityEngine;

namespace Logic.Core
{
    public abstract partial class GameCoreBase: MonoBehaviour
    {
        /// <summary>
        /// An id of -1 skips the table check and is passed to the equipment manager unchanged. Any
        /// other id must be a known estate type, otherwise the count is 0.
        /// </summary>
        public static int GetEquipCount(int id, EstateType.Subtype type = EstateType.Subtype.Training)
        {
            if(id == -1)
                return instance.equipmentManager.GetEquipmentsCount(id, type, null);

            Dictionary<int, EstateType> estateTypes = DataTables.instance.estateTypes;
            if(estateTypes.ContainsKey(id))
            {
                return instance.equipmentManager.GetEquipmentsCount(id, type, null);
            }
            return 0;
        }

        /// <summary>
        /// Resolves the room name for the given type first, then asks for that room's expand stage.
        /// </summary>
        public static int GetRoomExpandStage(Data.Room.RoomType room)
        {
            if(instance != null)
                return instance.roomManager.GetRoomExpandStage(instance.roomManager.GetRoomNameOfType(room));

            Debug.LogError("GameCore::GetRoomExpandStage called while not initialized");
            return 0;
        }

        /// <summary>
        /// Takes the total style points of the Club-type room and converts them to a style level
        /// through roomCapacity.
        /// </summary>
        public static int GetRoomStyle()
        {
            if(instance != null)
            {
                RoomCapacity roomCapacity = instance.roomManager.roomCapacity;
                return roomCapacity.GetStyleLevel(roomCapacity.GetTotalStylePoints(instance.roomManager.GetRoomNameOfType(Data.Room.RoomType.Club)));
            }

            Debug.LogError("GameCore::GetRoomStyle called while not initialized");
            return 0;
        }

        public static int GetPlayerLevel()
        {
            if(instance != null)
                return instance.playerProfile.level;

            Debug.LogError("GameCore::GetPlayerLevel called while not initialized");
            return 1;
        }

        /// <summary>
        /// Returns 0 when the bonus is not available at the player's level. Otherwise it returns
        /// the current day, plus one once the user has accepted the bonus, so currentDay 3 gives 3
        /// before acceptance and 4 after.
        /// </summary>
        public static int GetDailyBonusDay()
        {
            if(instance != null)
            {
                var bonusLogic  = instance.quests.dailyBonusNew;
                if(bonusLogic.IsAvailableByLevel())
                {
                    if(bonusLogic.accepedByUser)
                        return bonusLogic.currentDay + 1;
                    else
                        return bonusLogic.currentDay;
                }
                return 0;
            }
            Debug.LogError("GameCore::GetDailyBonusDay called while not initialized");
            return 1;
        }

        public static int GetStorageCapacity()
        {
            if(instance != null)
                return instance.playerProfile.storage.capacity;

            Debug.LogError("GameCore::GetStorageCapacity called while not initialized");
            return 1;
        }

        public static int GetSportsmenCapacity()
        {
            if(instance != null)
                return instance.sportsmen.GetSportsmenCapacity();

            Debug.LogError("GameCore::GetSportsmenCapacity called while not initialized");
            return 1;
        }

        public static bool GetTreeAvailability(int idx)
        {
            if(instance != null)
            {
                return instance.juiceBar.IsTreeAvailable(idx);
            }
            Debug.LogError("GameCore::GetTreeAvailability called while not initialized");

            return false;
        }
    }
}
