using System;
using UnityEngine;

namespace GalraLio.InspectorHelpers
{
    /// <summary>
    /// Makes an array serializable in the inspector as a reorderable list.
    /// </summary>
    public sealed class ReorderableListAttribute : ReorderableArraysAttributeBase
    {
        /// <summary>
        /// Stays null unless LabelsEnumType is set, in which case elements get no enum labels.
        /// </summary>
        System.Type labelsEnumType;

        /// <summary>
        /// Makes an array serializable in the inspector as a reorderable list.
        /// </summary>
        public ReorderableListAttribute()
        {
            labelsEnumType = null;
        }

        /// <summary>
        /// Use to set an Enum type to automatically label elements with the Enum label corresponding the their index.
        /// </summary>
        public System.Type LabelsEnumType
        {
            get { return labelsEnumType; }
            set { labelsEnumType = value; }
        }
    }
}
