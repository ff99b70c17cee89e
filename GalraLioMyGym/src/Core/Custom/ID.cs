using System;

namespace GalraLio.MyGym.Core.Custom
{
    /// <summary>
    /// Bits that name the modules of a custom startup flow; a module's guard mask (Wait) holds the
    /// bits of the modules it waits for.
    /// </summary>
    [Flags]
    public enum ID
    {
    }
}
