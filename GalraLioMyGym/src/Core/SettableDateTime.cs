/*
 * IDateTime that reads time from an assigned SettableDateOptions asset and falls back to the
 * system clock when none is set. Outside the Unity Editor it removes itself on Start.
 */
using System;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core
{
    public class SettableDateTime : strange.extensions.mediation.impl.View, IDateTime
    {
        public SettableDateOptions DateOptions;

        public DateTime Now
        {
            get
            {
                // Unity's object bool test also treats a destroyed asset as missing, so that case
                // falls back to the system clock too.
                if (!DateOptions)
                {
                    return DateTime.Now;
                }

                // DateOptions.Now is UTC-kind, so with an asset assigned, Now and UtcNow return
                // the same moment.
                return DateOptions.Now;
            }
        }

        public DateTime UtcNow
        {
            get
            {
                if (!DateOptions)
                {
                    return DateTime.UtcNow;
                }

                return DateOptions.Now.ToUniversalTime();
            }
        }

        public DateTime MinValue
        {
            get => DateTime.MinValue;
        }
        public DateTime MaxValue
        {
            get => DateTime.MaxValue;
        }

        protected override void Start()
        {
            base.Start();

            // In player builds the component is destroyed after base Start has run, so only editor
            // sessions keep it.
            if (!Application.isEditor)
            {
                Destroy(this);
            }
        }
    }
}
