using System;

namespace JetBrains.Annotations
{
    /// <summary>
    /// Marks a field that is set in the Unity editor (a scene or prefab reference), so the code
    /// never assigns it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    [MeansImplicitUse(ImplicitUseKindFlags.Assign)]
    public sealed class EditorAssignedAttribute : Attribute
    {
    }
}
