/*
 * Turns a grid of used and unused cells into a list of border sectors, each a sector type, a
 * position and a rotation. Create pads the grid with one ring of unused cells, starts a fresh
 * result list and lets CreateInternal test neighbour patterns around every original cell under
 * four rotations, appending one sector per match through AddToTexture. The padded grid and the
 * result list live in fields, so each Create call replaces both.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace GalraLio.Shared.Utils
{
	public class BorderBuilder
	{
		private bool[,] usedCells;

		private List<BorderSector> result;

		public List<BorderSector> Create(bool[,] cells)
		{
			// Padding lets every neighbour lookup, including the diagonals of an edge cell, land
			// inside the array.
			var borderedCells = AddEmptyCellsAround(cells);
			result = new List<BorderSector>();
			CreateInternal(borderedCells);
			return result;
		}
    
		private void AddToTexture(BorderType type, Rotation rotation, Position pos)
		{
			result.Add(new BorderSector(type, pos, rotation));
		}
		
		private void CreateInternal(bool[,] cells)
		{
			usedCells = cells;
			int columnCount = cells.GetLength(0);
			int rowCount = cells.GetLength(1);
			if (fillBack)
			{
				for (int row = 1; row < rowCount - 1; row++)
				{
					for (int column = 1; column < columnCount - 1; column++)
					{
						Position cell = new Position(column, row);
						Position diff = new Position(-1, -1);

						// Only used cells get a back sector.
						if (IsUsed(cell))
						{
							AddToTexture(BorderType.Back, Rotation.Absent, cell + diff);
						}
					}
				}
			}
			// We start at 1 and stop at (count - 1) because the actual design area contains 
			// an additional ring of cells that is currently empty.
			for (int row = 1; row < rowCount - 1; row++)
			{
				for (int column = 1; column < columnCount - 1; column++)
				{
					Position cell = new Position(column, row);
					// Subtracting one from padded coordinates gives the position in the caller's
					// grid, so padded (1,1) is reported as original (0,0).
					Position diff = new Position(-1, -1);

					Position up = new Position(0, 1);
					Position down = new Position(0, -1);
					Position right = new Position(1, 0);
					Position left = new Position(-1, 0);

					// We have to check our cell in four different rotations.
					Rotation[] rotations = new Rotation[]
					{
						Rotation.Absent, Rotation.By90Clockwise, Rotation.By180Clockwise, Rotation.By270Clockwise
					};
					// Each pattern is tested against offsets turned by the rotation, and a match
					// is recorded with that rotation, so one cell can yield several sectors. An
					// isolated used cell, with all eight neighbours empty, gets a Full and an
					// OuterCorner sector in each of the four rotations, eight in all.
					foreach (var rotation in rotations)
					{
						// Define positions relative to our cell to check.
						Position rotatedUp = up.RotateBy(rotation);
						Position rotatedRight = right.RotateBy(rotation);
						Position rotatedLeft = left.RotateBy(rotation);
						Position rotatedDown = down.RotateBy(rotation);

						// An empty cell only ever yields inner corners, where two used neighbours
						// sit on either side of an empty diagonal.
						if (IsEmpty(cell))
						{
							if (IsUsed(cell + rotatedLeft) && IsEmpty(cell + rotatedLeft + rotatedDown) &&
							    IsUsed(cell + rotatedDown))
							{
								AddToTexture(BorderType.InnerCorner, rotation, cell + diff);
							}
						}
						else
						{
							if (IsEmpty(cell + rotatedUp))
							{
								// It's a border if we're used and the cell to the north is empty.
								AddToTexture(BorderType.Full, rotation, cell + diff);
							}

							// The gap tests need the same empty up neighbour as Full, plus an
							// empty up diagonal and a used side neighbour, so they add to a Full
							// sector rather than replace it.
							if (IsEmpty(cell + rotatedUp) && IsEmpty(cell + rotatedRight + rotatedUp) &&
							    IsUsed(cell + rotatedRight))
							{
								AddToTexture(BorderType.GapRight, rotation, cell + diff);
							}

							if (IsEmpty(cell + rotatedUp) && IsEmpty(cell + rotatedLeft + rotatedUp) &&
							    IsUsed(cell + rotatedLeft))
							{
								AddToTexture(BorderType.GapLeft, rotation, cell + diff);
							}

							if (IsEmpty(cell + rotatedDown) && IsEmpty(cell + rotatedLeft + rotatedDown) &&
							    IsEmpty(cell + rotatedLeft))
							{
								AddToTexture(BorderType.OuterCorner, rotation, cell + diff);
							}

							if (IsUsed(cell + rotatedLeft) && IsEmpty(cell + rotatedLeft + rotatedDown) &&
							    IsUsed(cell + rotatedDown))
							{
								AddToTexture(BorderType.InnerCorner, rotation, cell + diff);
							}
						}
					}
				}
			}
		}
    
		/// <summary>
		/// Both lookups index the padded grid without bounds checks; every position passed in is at
		/// most one step from an interior cell.
		/// </summary>
		private bool IsEmpty(Position pos)
		{
			return !usedCells[pos.Column, pos.Row];
		}

		private bool IsUsed(Position pos)
		{
			return usedCells[pos.Column, pos.Row];
		}

		[Pure]
		private bool[,] AddEmptyCellsAround(bool[,] cells)
		{
			// Example: a 3×2 grid becomes 5×4 with cells[0,0] at [1,1], and the new outer ring
			// keeps the default false.
			int arrayWidth = cells.GetLength(0);
			int arrayHeight = cells.GetLength(1);
			bool[,] borderedArray = new bool[arrayWidth + 2, arrayHeight + 2];
			for (int x = 0; x < arrayWidth; x++)
			{
				for (int y = 0; y < arrayHeight; y++)
				{
					borderedArray[x + 1, y + 1] = cells[x, y];
				}
			}
			return borderedArray;
		}
		
		private bool fillBack = false;
	}
}
