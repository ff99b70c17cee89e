using UnityEngine;

namespace GalraLio.InspectorHelpers
{
    /// <summary>
    /// Base of the attributes that show an array field in the inspector as an editable list.
    /// Only the editor reads them; at run time they only mark the field.
    /// </summary>
    public abstract class ReorderableArraysAttributeBase : PropertyAttribute
    {
    }
}
