/*
 * Holds the five options of a movement request as public, editable fields and exposes them
 * read-only through IMovementSettingsInfo via explicit interface members. An instance can be built
 * with the field defaults, from explicit values, or by copying another MovementSettings or any
 * IMovementSettingsInfo. That last route turns a read-only view back into an editable copy.
 */
using System;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.Juicer;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.View.Actors.Settings;
using UnityEngine;

namespace GalraLio.MyGym.Data.Person
{
    public class MovementSettings : IMovementSettingsInfo, IFormattable
    {
        public MovementMode mode = MovementMode.Walking;
        /// <summary>
        /// This is an explicit implementation, so code holding only the interface can read the
        /// value but can't assign it. Each of the five fields is paired this way.
        /// </summary>
        MovementMode IMovementSettingsInfo.mode { get { return mode; } }

        public bool blendAnimations = false;
        bool IMovementSettingsInfo.blendAnimations { get { return blendAnimations; } }

        public int priorityDelta = 0;
        int IMovementSettingsInfo.priorityDelta { get { return priorityDelta; } }

        public int numRetries = -1;
        int IMovementSettingsInfo.numRetries { get { return numRetries; } }

        public float retryDelay = 1f;
        float IMovementSettingsInfo.retryDelay { get { return retryDelay; } }

        public MovementSettings() {}
        public MovementSettings(MovementMode mode, bool blendAnimations = false, int priorityDelta = 0, int numRetries = -1, float retryDelay = 1f)
        {
            this.mode = mode;
            this.blendAnimations = blendAnimations;
            this.priorityDelta = priorityDelta;
            this.numRetries = numRetries;
            this.retryDelay = retryDelay;
        }

        /// <summary>
        /// A MovementSettings argument binds to this overload rather than the interface one. Both
        /// copy the same five values, and a null argument throws.
        /// </summary>
        public MovementSettings(MovementSettings other)
        {
            mode = other.mode;
            blendAnimations = other.blendAnimations;
            priorityDelta = other.priorityDelta;
            numRetries = other.numRetries;
            retryDelay = other.retryDelay;
        }

        public MovementSettings(IMovementSettingsInfo info)
        {
            mode = info.mode;
            blendAnimations = info.blendAnimations;
            priorityDelta = info.priorityDelta;
            numRetries = info.numRetries;
            retryDelay = info.retryDelay;
        }

        /// <summary>
        /// Returns a new instance on every read, so changing the result never alters later
        /// defaults.
        /// </summary>
        public static MovementSettings Default { get { return new MovementSettings(); } }

        /// <summary>
        /// Ignores both format and provider. Because it is explicit, it runs through string.Format
        /// or interpolation; a plain ToString() call is not overridden.
        /// </summary>
        string IFormattable.ToString(string format, IFormatProvider formatProvider)
        {
            return string.Format("Mode: {0}, blend animations: {1}, priorityDelta: {2}, numRetries: {3}, retryDelay: {4}", mode, blendAnimations, priorityDelta, numRetries, retryDelay);
        }
    }
}
