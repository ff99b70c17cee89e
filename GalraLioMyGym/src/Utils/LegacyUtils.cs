/*
 * Numbers room coordinates shell by shell: shell max(x, y) starts at its square, climbs column x =
 * max, then returns along row y = max.
 */
using System;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Utils
{
    public static class LegacyUtils
    {
        /// <summary>
        /// An invalid coordinate gives -1. With maxSize (3,3), (0,0) gives 0, (2,0) gives 4 and
        /// (1,2) gives 7.
        /// </summary>
        public static int ToSpiralBlockIndex(this RoomCoordinates rc, RoomCoordinates maxSize)
        {
            if (!rc.IsValid)
                return -1;

            var dxw = rc.x;
            var dyw = rc.y;
            var dx = Math.Min(maxSize.x - 1, dxw);
            var dy = Math.Min(maxSize.y - 1, dyw);
            var big = Math.Max(dx, dy);
            var smll = Math.Min(maxSize.x - 1, big);
            var ndx = smll;
            var ndy = Math.Min(maxSize.y - 1, dyw);
            // Past the grid, y is clamped and the last term adds maxSize.x - 2 per extra row, so
            // (0,4) in a (3,3) grid gives 10.
            return ndx * ndx + ndy + (big - dxw) + (maxSize.x - 2) * (dyw - Math.Min(maxSize.x - 1, dyw));
        }
    }
}
