/*
 * Builds an IAPManager from IAP entry data keyed by string.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Data.IAP;
using UnityEngine;

namespace GalraLio.MyGym.Core.PlatformSpecific
{
    public interface IInAppStoreFactory
    {
        IAPManager CreateInAppManager (IDictionary<String, IAPEntryData> entries);
    }
}
