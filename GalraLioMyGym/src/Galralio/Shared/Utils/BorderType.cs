/*
 * Border shapes for picking wall pieces; the members hold the values 0 through 5.
 */
namespace GalraLio.Shared.Utils
{
    using System;

    [Flags]
    public enum BorderType
    {
        Back = 0,
        Full = 1,
        InnerCorner = 2,
        OuterCorner = 3,
        GapLeft = 4,
        GapRight = 5
    }
}
