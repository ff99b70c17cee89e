/*
 * Serializable pair of minimum and maximum HP cost values, which the constructor stores exactly as
 * passed, with no ordering check.
 */
using System;

namespace GalraLio.MyGym.Logic.Estate
{
    [Serializable]
    public struct EquipmentUseHPCosts
    {
        public int minHPCost;
        public int maxHPCost;

        public EquipmentUseHPCosts(int minHPCost, int maxHPCost)
        {
            this.minHPCost = minHPCost;
            this.maxHPCost = maxHPCost;
        }
    }
}
