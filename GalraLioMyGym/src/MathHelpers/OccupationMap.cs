/*
 * Counts how many placed rectangles cover each cell of a grid held in an int[x, y] array, so
 * overlapping rectangles stack. Add and Remove change every covered cell by one after clipping the
 * rectangle to the grid. IsOccupied and MaxOccupied read the counts inside a clipped rectangle.
 * With nonpositive sizes the array is null and valid is false: changes are ignored and queries
 * return false or 0. Copies of the struct share the array until one of them is resized.
 */
using System;

namespace MathHelpers {
    public struct OccupationMap {
        int[,] map;

        public bool valid {
            get { return map != null; }
        }

        public OccupationMap(int sizeX, int sizeY) {
            if (sizeX > 0 && sizeY > 0)
                map = new int[sizeX, sizeY];
            else
                map = null;
        }

        public void Reset() {
            if (map != null) {
                int X = map.GetLength(0), Y = map.GetLength(1);
                for (int x = 0; x < X; x++) {
                    for (int y = 0; y < Y; y++) {
                        map[x, y] = 0;
                    }
                }
            }
        }

        // note: resizing keeps the counts of the cells that both sizes share; the rest are lost
        public void Resize(int sizeX, int sizeY) {
            if (sizeX > 0 && sizeY > 0) {
                if (map != null) {
                    var new_map = new int[sizeX, sizeY];
                    int old_Y = map.GetLength(1), new_Y = new_map.GetLength(1);
                    int minX = Math.Min(map.GetLength(0), new_map.GetLength(0));
                    int minY = Math.Min(old_Y, new_Y);

                    // Array.Copy treats the two-dimensional array as flat with y varying fastest,
                    // so column x starts at x * Y. Going from 3x4 to 2x5, column 1 is copied from
                    // flat index 4 to flat index 5, four values long.
                    for (int x = 0; x < minX; x++) 
                        Array.Copy(map, x*old_Y, new_map, x*new_Y, minY);

                    map = new_map;
                }
                else {
                    map = new int[sizeX, sizeY];
                }
            }
            else {
                map = null;
            }
        }

        public void Add(int x, int y, int sizeX, int sizeY) {
            if (map != null && sizeX > 0 && sizeY > 0) {
                int fromX = Math.Max(x, 0), fromY = Math.Max(y, 0);
                int tillX = Math.Min(x + sizeX, map.GetLength(0)), tillY = Math.Min(y + sizeY, map.GetLength(1));
                for (int x1 = fromX; x1 < tillX; x1++) {
                    for (int y1 = fromY; y1 < tillY; y1++) {
                        map[x1, y1] += 1;
                    }
                }
            }
        }

        public void Remove(int x, int y, int sizeX, int sizeY) {
            if (map != null && sizeX > 0 && sizeY > 0) {
                int fromX = Math.Max(x, 0), fromY = Math.Max(y, 0);
                int tillX = Math.Min(x + sizeX, map.GetLength(0)), tillY = Math.Min(y + sizeY, map.GetLength(1));
                for (int x1 = fromX; x1 < tillX; x1++) {
                    for (int y1 = fromY; y1 < tillY; y1++) {
                        // A matching Add and Remove pair leaves every covered cell at its earlier
                        // count.
                        map[x1, y1] -= 1;
                    }
                }
            }
        }

        /// <summary>
        /// True when any cell in the clipped rectangle holds more than limit. The default 0 asks
        /// whether anything covers the area; limit 1 asks whether any cell is covered twice.
        /// </summary>
        public bool IsOccupied(int x, int y, int sizeX, int sizeY, int limit = 0) {
            if (map != null && sizeX > 0 && sizeY > 0) {
                int fromX = Math.Max(x, 0), fromY = Math.Max(y, 0);
                int tillX = Math.Min(x + sizeX, map.GetLength(0)), tillY = Math.Min(y + sizeY, map.GetLength(1));
                for (int x1 = fromX; x1 < tillX; x1++) {
                    for (int y1 = fromY; y1 < tillY; y1++) {
                        if (map[x1, y1] > limit) return true;
                    }
                }

                return false;
            }

            return false;
        }

        public int MaxOccupied(int x, int y, int sizeX, int sizeY) {
            // Because the search starts at 0, the result is never below 0. It is 0 for an invalid
            // map or a rectangle outside the grid.
            int max_n = 0;
            if (map != null && sizeX > 0 && sizeY > 0) {
                int fromX = Math.Max(x, 0), fromY = Math.Max(y, 0);
                int tillX = Math.Min(x + sizeX, map.GetLength(0)), tillY = Math.Min(y + sizeY, map.GetLength(1));
                for (int x1 = fromX; x1 < tillX; x1++) {
                    for (int y1 = fromY; y1 < tillY; y1++) {
                        if (map[x1, y1].CompareTo(max_n) > 0) {
                            max_n = map[x1, y1];
                        }
                    }
                }
            }

            return max_n;
        }
    }
}
