/*
 * Plain record of three public fields, with no logic or checks.
 */
using UnityEngine;

namespace GalraLio.MyGym.Data.Person
{
    public class SportsmanData
    {
        public string locNameId;
        public int coins;
        public int bucks;
    }
}
