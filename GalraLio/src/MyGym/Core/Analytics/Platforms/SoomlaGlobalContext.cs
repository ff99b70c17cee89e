/*
 * Initializes Soomla Traceback at most once per instance, and only in Android or iOS device
 * builds. Init returns without effect in the editor, on other platforms, or when already
 * initialized. IsInitialized turns true only after the SDK call returns, so a call that throws
 * leaves it false and allows a later retry.
 */
#region

using System;
using Soomla.Traceback;
using UnityEngine;

#endregion

namespace GalraLio.MyGym.Core.Analytics.Platforms
{
    /// <summary>
    /// Handle Soomla globals, for all systems that acquire them:
    ///  * Soomla.Traceback
    /// </summary>
    public class SoomlaGlobalContext
    {
        private readonly String AppKey = "YOUR_SOOMLA_APP_KEY";

        public bool IsSupported
        {
            get
            {
                return !Application.isEditor &&
                       (UnityEngine.Application.platform == RuntimePlatform.Android ||
                        UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer);
            }
        }

        public bool IsInitialized { get; private set; }

        public void Init(string userId)
        {
            if (!IsSupported)
                return;
            if (IsInitialized)
                return;
            SoomlaTraceback.Initialize(AppKey, userId);
            IsInitialized = true;
        }
    }
}
