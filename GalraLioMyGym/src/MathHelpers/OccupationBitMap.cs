/*
 * Tracks which cells of a sizeX by sizeY grid are occupied, one bit per cell, in a BitArray stored
 * row by row at index y * sizeX + x. Rectangle operations clip the rectangle to the grid, so parts
 * outside it are ignored rather than throwing. With nonpositive sizes the map is null and valid is
 * false. Set then does nothing, and both queries return false. The struct holds the BitArray by
 * reference, so copies share the same bits until one of them is resized to new dimensions.
 */
using System;
using System.Collections;

namespace MathHelpers {
    public struct OccupationBitMap {
        BitArray map;
        int sizeX_;
        int sizeY_;

        public bool valid {
            get { return map != null; }
        }

        public int sizeX {
            get { return sizeX_; }
        }

        public int sizeY {
            get { return sizeY_; }
        }

        public OccupationBitMap(int sizeX, int sizeY) {
            sizeX_ = sizeX;
            sizeY_ = sizeY;
            // The given sizes are stored even when no map is created, so sizeX and sizeY can be
            // zero or negative while valid is false.
            if (sizeX > 0 && sizeY > 0)
                map = new BitArray(sizeX * sizeY);
            else
                map = null;
        }

        public void Reset(bool value = false) {
            if (map != null) {
                map.SetAll(value);
            }
        }

        /// <summary>
        /// Returns false only when positive sizes equal the current ones. Nonpositive sizes drop
        /// the map, zero both sizes and return true.
        /// </summary>
        public bool Resize(int sizeX, int sizeY) {
            if (sizeX > 0 && sizeY > 0) {
                if (sizeX != sizeX_ || sizeY != sizeY_) {
                    if (map != null) {
                        var new_map = new BitArray(sizeX * sizeY);
                        int minX = Math.Min(sizeX_, sizeX);
                        int minY = Math.Min(sizeY_, sizeY);

                        for (int y = 0; y < minY; y++) {
                            for (int x = 0; x < minX; x++) {
                                // Shared cells are copied using each grid's own row width. Going
                                // from 3x2 to 2x3, old cell (1,1) at index 4 lands at new index 3.
                                new_map.Set(y * sizeX + x, map.Get(y * sizeX_ + x));
                            }
                        }

                        map = new_map;
                    }
                    else {
                        map = new BitArray(sizeX * sizeY);
                    }

                    sizeX_ = sizeX;
                    sizeY_ = sizeY;
                }
                else {
                    return false;
                }
            }
            else {
                map = null;
                sizeX_ = 0;
                sizeY_ = 0;
            }

            return true;
        }

        public void Set(int x, int y, int areaSizeX, int areaSizeY, bool value) {
            if (map != null && areaSizeX > 0 && areaSizeY > 0)
            {
                int fromX = Math.Max(x, 0), fromY = Math.Max(y, 0);
                int tillX = Math.Min(x + areaSizeX, sizeX_), tillY = Math.Min(y + areaSizeY, sizeY_);
                for (int y1 = fromY; y1 < tillY; y1++)
                {
                    for (int x1 = fromX; x1 < tillX; x1++)
                    {
                        map.Set(y1 * sizeX_  + x1, value);
                    }
                }
            }
        }

        public bool IsAnyOccupied(int x, int y, int areaSizeX, int areaSizeY) {
            if (map != null && areaSizeX > 0 && areaSizeY > 0) {
                int fromX = Math.Max(x, 0), fromY = Math.Max(y, 0);
                int tillX = Math.Min(x + areaSizeX, sizeX_), tillY = Math.Min(y + areaSizeY, sizeY_);
                for (int y1 = fromY; y1 < tillY; y1++) {
                    for (int x1 = fromX; x1 < tillX; x1++) {
                        if (map.Get(y1 * sizeX_  + x1)) return true;
                    }
                }

                return false;
            }

            return false;
        }

        public bool IsAllOccupied(int x, int y, int areaSizeX, int areaSizeY) {
            if (map != null && areaSizeX > 0 && areaSizeY > 0) {
                int fromX = Math.Max(x, 0), fromY = Math.Max(y, 0);
                int tillX = Math.Min(x + areaSizeX, sizeX_), tillY = Math.Min(y + areaSizeY, sizeY_);
                for (int y1 = fromY; y1 < tillY; y1++) {
                    for (int x1 = fromX; x1 < tillX; x1++) {
                        if (!map.Get(y1 * sizeX_  + x1)) return false;
                    }
                }

                // For a valid map, a rectangle lying wholly outside the grid has no cells to
                // check, so this returns true.
                return true;
            }

            return false;
        }
    }
}
