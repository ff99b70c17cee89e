/*
 * Receipt validator whose Validate returns an empty receipt array for any input.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace GalraLio.MyGym.Core.IAP
{
    internal class TrueValidator : IValidator
    {
        public IPurchaseReceipt[] Validate(string receipt)
        {
            return new IPurchaseReceipt[0];
        }
    }
}
