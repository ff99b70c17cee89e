/*
 * Keeps a 2D grid of counters that records how many rectangles cover each cell, so callers can
 * place and remove overlapping areas and then test a region. Add and Remove raise or lower every
 * cell of a rectangle by one. IsOccupied and MaxOccupied read the same rectangle back. Every
 * rectangle is clipped to the grid first, so out-of-range parts are ignored rather than throwing.
 * A zero or negative size, or a grid with no array, makes each operation do nothing.
 */
using System;

namespace MathHelpers
{
	public struct OccupationMap
	{
		/// <summary>
		/// Stays null after a non-positive size or for a default struct. Because arrays are
		/// reference types, copies of the struct share the same grid.
		/// </summary>
		private Int32[,] map;

		public OccupationMap(int sizeX, int sizeY) {
			if (sizeX > 0 && sizeY > 0)
			{
				map = new Int32[sizeX, sizeY];
			}
			else {
				map = null;
			}
		}

		public bool valid
		{
			get
			{
				return map != null;
			}
		}

		public void Reset() 
		{
			if (map != null)
			{
				int lenX = map.GetLength(0);
				int lenY = map.GetLength(1);
				for (int x = 0; x < lenX; x++)
				{
					for (int y = 0; y < lenY; y++)
					{
						map[x, y] = 0;
					}
				}
			}
		}

		public void Resize(int sizeX, int sizeY) {
			if (sizeX > 0 && sizeY > 0)
			{
				if (map != null)
				{
					var newMap = new Int32[sizeX, sizeY];
					// Array.Copy treats a multidimensional array as one flat row-major run, so row
					// x starts at x * lenY. For example, resizing 3x5 to 4x2 copies 2 cells from
					// offset x*5 into offset x*2 for rows 0 to 2.
					int lenY = map.GetLength(1);
					int lenYNew = newMap.GetLength(1);
					int lenCopyX = Math.Min(map.GetLength(0), newMap.GetLength(0));
					int lenCopyY = Math.Min(lenY, lenYNew);
					for (int x = 0; x < lenCopyX; ++ x) {
						Array.Copy(map, x * lenY, newMap, x * lenYNew, lenCopyY);
					}
					map = newMap;
				}
				else
				{
					map = new Int32[sizeX, sizeY];
				}
			}
			else
			{
				map = null;
			}
		}

		public void Add(int x, int y, int sizeX, int sizeY) {
			if (map != null && sizeX > 0 && sizeY > 0){
				// Clipping example on a 4x4 grid: Add(-1, 2, 3, 2) gives x0=0, x1=min(2,4)=2, y0=2
				// and y1=min(4,4)=4, so cells x 0..1 and y 2..3 are incremented.
				int x0 = Math.Max(x, 0);
				int y0 = Math.Max(y, 0);
				int x1 = Math.Min(x+sizeX, map.GetLength(0));
				int y1 = Math.Min(y+sizeY, map.GetLength(1));
				for (; x0 < x1; x0++)
				{
					for (int y0real = y0; y0real < y1; y0real++)
					{
						map[x0, y0real] = map[x0, y0real] + 1;
					}
				}
			}
		}

		public void Remove(int x, int y, int sizeX, int sizeY) {
			if (map != null && sizeX > 0 && sizeY > 0){
				int x0 = Math.Max(x, 0);
				int y0 = Math.Max(y, 0);
				int x1 = Math.Min(x+sizeX, map.GetLength(0));
				int y1 = Math.Min(y+sizeY, map.GetLength(1));
				for (; x0 < x1; x0++)
				{
					for (int y0real = y0; y0real < y1; y0real++)
					{
						map[x0, y0real] = map[x0, y0real] - 1;
					}
				}
			}
		}

		/// <summary>
		/// Returns true as soon as one cell in the clipped rectangle exceeds limit. With the
		/// default of 0, any coverage at all counts.
		/// </summary>
		public bool IsOccupied(int x, int y, int sizeX, int sizeY, int limit = 0) {
			if (map != null && sizeX > 0 && sizeY > 0){
				int x0 = Math.Max(x, 0);
				int y0 = Math.Max(y, 0);
				int x1 = Math.Min(x+sizeX, map.GetLength(0));
				int y1 = Math.Min(y+sizeY, map.GetLength(1));
				for (; x0 < x1; x0++)
				{
					for (int y0real = y0; y0real < y1; y0real++)
					{
						if (map[x0, y0real] > limit)
						{
							return true;
						}
					}
				}
				return false;
			}
			return false;
		}

		public int MaxOccupied(int x, int y, int sizeX, int sizeY) {
			// Starts at 0, so an empty, fully clipped or all-negative region reports 0.
			int max_val = 0;
			if (map != null && sizeX > 0 && sizeY > 0){
				int x0 = Math.Max(x, 0);
				int y0 = Math.Max(y, 0);
				int x1 = Math.Min(x+sizeX, map.GetLength(0));
				int y1 = Math.Min(y+sizeY, map.GetLength(1));
				for (; x0 < x1; x0++)
				{
					for (int y0real = y0; y0real < y1; y0real++)
					{
						if (map[x0, y0real] > max_val)
						{
							max_val = map[x0, y0real];
						}
					}
				}
			}
			return max_val;
		}
	}
}
