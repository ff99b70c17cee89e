using System.Collections.Generic;

namespace MathHelpers {
    public static class Spiral2DIterator {
        public struct Result {
            public int x, y;

            public Result(int x, int y) {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// Yields every cell of an X by Y rectangle exactly once, as offsets from the centre,
        /// spiralling out from (0, 0). A non-positive size yields nothing.
        /// </summary>
        public static IEnumerable<Result> Iterate(int X, int Y) {
            if (X <= 0 || Y <= 0) yield break;

            int x = 0, y = 0, i = 0, dx = 0, dy = -1;
            // The square is one cell wider than the rectangle: a square of even side t only
            // reaches -(t / 2 - 1)..t / 2, so X = 4 needs t = 5 to reach -2.
            int t = System.Math.Max(X, Y) + 1;
            int maxI = t * t;
            // The range is uneven for even sizes: X = 4 gives -2..1, while X = 3 gives -1..1.
            int maxX = X / 2 - (X + 1) % 2;
            int maxY = Y / 2 - (Y + 1) % 2;
            int minX = -X / 2;
            int minY = -Y / 2;

            // The spiral walks a t by t square and skips cells outside the rectangle.
            while (i < maxI) {
                if (minX <= x && x <= maxX && minY <= y && y <= maxY) {
                    yield return new Result(x, y);
                }

                if (x == y || (x < 0 && x == -y) || (x > 0 && x == 1 - y)) {
                    t = dx;
                    dx = -dy;
                    dy = t;
                }

                x += dx;
                y += dy;
                i++;
            }
        }
    }
}
