/*
 * Plain record of three integer fields, with no logic or checks.
 */
using UnityEngine;

namespace GalraLio.MyGym.Data.Person
{
    public class TrainerLevels
    {
        public int exp;
        public int clients;
        public int coinsBonus;
    }
}
