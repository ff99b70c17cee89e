/*
 * Defines the lock state for sport items and a shop entry built from one sport resource.
 * SportItemLockInfo overloads each start from a zeroed struct and set only some fields.
 * SportShopResourceLogic takes its icons, price, cooldown and stock from the resource data, the
 * first exercise that needs that resource, the GUI icon collections and the LogicStorage count.
 */
using System.Linq;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Core.Logic;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Tutorial;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Data.Sport
{
    public struct SportItemLockInfo
    {
        public bool isLocked;
        public SportItemLocktype lockType;
        public TimerFloat timer;
        public int unlockLevel;

        public SportItemLockInfo(bool isLocked, SportItemLocktype lockType, int unlockLevel)
        {
            // Assigning default first zeroes the fields this overload leaves out (timer,
            // unlockLevel). It also satisfies the rule that a struct constructor must assign every
            // field.
            this = default(SportItemLockInfo);
            this.isLocked = isLocked;
            this.lockType = lockType;
            this.unlockLevel = unlockLevel;
        }

        public SportItemLockInfo(bool isLocked, SportItemLocktype lockType, TimerFloat timer)
        {
            this = default(SportItemLockInfo);
            this.isLocked = isLocked;
            this.lockType = lockType;
            this.timer = timer;
        }

        public SportItemLockInfo(bool isLocked, SportItemLocktype lockType)
        {
            this = default(SportItemLockInfo);
            this.isLocked = isLocked;
            this.lockType = lockType;
        }

        public SportItemLockInfo(bool isLocked)
        {
            this = default(SportItemLockInfo);
            this.isLocked = isLocked;
        }
    }

    public class SportShopResourceLogic : SportShopItemInfo
    {
        public SportResourceData resourceData { get; private set; }
        public Sprite itemIcon { get; protected set; }

        public SportShopResourceLogic(SportResourceData data, LogicStorage storage)
        {
            resourceData = data;
            id = (int) data.id;

            // Only the first exercise whose needResource matches is used. If none matches, both
            // sportsman icons stay unset and only an error is logged.
            var exercise = DataTables.instance.sportExercises.FirstOrDefault(e => e.needResource == data.id);
            
            if(exercise == null)
                Debug.LogError("Can't find exercise for resource " + data.id);
            else
            {
                // The exercise's trainFrom and trainTo are cast to int and used as indexes into
                // sportsmenIcons.items, so their numeric values must line up with that list.
                forTrainingSportsmanIcon = SingletonResource<GUICollections>.instance.sportsmenIcons.items[(int) exercise.trainFrom].sprite;
                trainingResultSportsmanIcon =
                    SingletonResource<GUICollections>.instance.sportsmenIcons.items[(int) exercise.trainTo].sprite;
            }

            // The resource id is used directly as an index into storageIcons.items; an id past the
            // end of the list throws.
            itemIcon = SingletonResource<GUICollections>.instance.storageIcons.items[(int) data.id].sprite;
            buyItemCost = data.cost;

            // Every resource item gets the same cooldown, whatever its data: a stack of size 3
            // starting at count 0, and 60 seconds of cooldown time.
            baseCooldownStack = new CooldownStackInfo {count = 0, stackSize = 3};
            cooldownTimeSeconds = 60;

            // The stored amount is read once, here at construction.
            countAtStorage = storage.GetResourcesCount(data.id);
        }

    }
}
