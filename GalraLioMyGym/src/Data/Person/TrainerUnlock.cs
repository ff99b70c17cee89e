/*
 * Plain record of three integers and a string, with no logic.
 */
using UnityEngine;

namespace GalraLio.MyGym.Data.Person
{
    public class TrainerUnlock
    {
        public int level;
        public int count;
        public int hirePrice;
        public string price_type;
    }
}
