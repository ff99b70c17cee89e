/*
 * Keeps a 2D grid of on/off cells packed row by row into one BitArray, with cell (x, y) at index y
 * * sizeX + x. The constructor and Resize allocate bits only when both sizes are positive.
 * Otherwise the map is null, valid is false, Reset and Set do nothing and IsOccupied reports
 * false. Set and IsOccupied take a rectangle, clamp it to the grid and then write or scan each
 * covered cell.
 */
using System;
using System.Collections;

namespace MathHelpers
{
    public struct OccupationBitMap
    {
        /// <summary>
        /// Null whenever either dimension is not positive; every method checks this before touching
        /// bits.
        /// </summary>
        BitArray map;
        int sizeX_;
        int sizeY_;

        public OccupationBitMap(int sizeX, int sizeY)
        {
            sizeX_ = sizeX;
            sizeY_ = sizeY;
            if (sizeX > 0 && sizeY > 0)
                map = new BitArray(sizeX * sizeY, false);
            else
                map = null;
        }

        public bool valid { get { return map != null; } }

        public int sizeX { get { return sizeX_; } }
        public int sizeY { get { return sizeY_; } }

        public void Reset(bool value = false)
        {
            if (map != null)
                map.SetAll(value);
        }

        /// <summary>
        /// Returns false only when both sizes are positive and equal to the current ones. Any
        /// non-positive size clears the map and returns true, even if it was already empty.
        /// </summary>
        public bool Resize(int sizeX, int sizeY)
        {
            if (sizeX > 0 && sizeY > 0)
            {
                if (sizeX != sizeX_ || sizeY != sizeY_)
                {
                    if (map != null)
                    {
                        BitArray newMap = new BitArray(sizeX * sizeY, false);

                        // The overlapping top-left block survives and new cells start false.
                        // Example: 3x2 to 2x3 gives minX 2 and minY 2, so cell (1,1) moves from
                        // old index 1*3+1=4 to new index 1*2+1=3.
                        int minX = Math.Min(sizeX_, sizeX);
                        int minY = Math.Min(sizeY_, sizeY);
                        for (int j = 0; j < minY; j++)
                        {
                            for (int i = 0; i < minX; i++)
                                newMap.Set(j * sizeX + i, map.Get(j * sizeX_ + i));
                        }

                        this.map = newMap;
                    }
                    else
                        map = new BitArray(sizeX * sizeY, false);

                    sizeX_ = sizeX;
                    sizeY_ = sizeY;
                    return true;
                }
            }
            else
            {
                // A non-positive size drops all bits and zeroes both dimensions, so valid becomes
                // false.
                map = null;
                sizeX_ = 0;
                sizeY_ = 0;
                return true;
            }
            return false;
        }

        public void Set(int x, int y, int areaSizeX, int areaSizeY, bool value)
        {
            if (map != null && areaSizeX > 0 && areaSizeY > 0)
            {
                // Clamping lets the rectangle hang off any edge. Example: x=-1, areaSizeX=3 on a
                // 4-wide grid gives columns 0 to 1. A rectangle fully outside gives an empty range
                // and writes nothing.
                int startX = Math.Max(x, 0);
                int startY = Math.Max(y, 0);
                int endX = Math.Min(x + areaSizeX, sizeX_);
                int endY = Math.Min(y + areaSizeY, sizeY_);
                for (int j = startY; j < endY; j++)
                {
                    for (int i = startX; i < endX; i++)
                        map.Set(j * sizeX_ + i, value);
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any covered cell is set. An empty map, a non-positive area or a
        /// rectangle entirely off the grid all give false.
        /// </summary>
        public bool IsOccupied(int x, int y, int areaSizeX, int areaSizeY)
        {
            if (map != null && areaSizeX > 0 && areaSizeY > 0)
            {
                int startX = Math.Max(x, 0);
                int startY = Math.Max(y, 0);
                int endX = Math.Min(x + areaSizeX, sizeX_);
                int endY = Math.Min(y + areaSizeY, sizeY_);
                for (int j = startY; j < endY; j++)
                {
                    for (int i = startX; i < endX; i++)
                        if (map.Get(j * sizeX_ + i))
                            return true;
                }
            }

            return false;
        }
    }
}
