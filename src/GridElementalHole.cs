/*
 * Treats filled cells as holes: a query returns the normalised direction toward filled cells
 * around a world point, and filling a cell near a grid edge also fills the cells between it and
 * that edge.
 */
using UnityEngine;

namespace Landetor
{
    public class GridElementalHole : GridElemental
    {
        /// <summary>
        /// The eight neighbour offsets, clockwise from (-1, 1); their y maps to world z in
        /// GetFallDirection.
        /// </summary>
        private static Vector2Int[] kSearchDirections = new Vector2Int[]
        {
            new Vector2Int(-1, 1), new Vector2Int(0, 1), new Vector2Int(1, 1),
            new Vector2Int(1, 0),                        new Vector2Int(1, -1),
            new Vector2Int(0,-1), new Vector2Int(-1, -1),new Vector2Int(-1, 0),
        };

        /// <summary>
        /// Returns zero when no neighbour is filled or opposite ones cancel; for example, filled
        /// cells at (-1, 0) and (1, 0) sum to zero. The point's own cell is not checked.
        /// </summary>
        public Vector3 GetFallDirection(Vector3 point)
        {
            Vector3 aDirection = Vector3.zero;

            Vector2Int aCoordinate = GetCoordinate(new Vector2(point.x, point.z));

            foreach (var aSearchDirection in kSearchDirections)
            {
                if (IsCoordinateFilled(new Vector2Int(aCoordinate.x + aSearchDirection.x, aCoordinate.y + aSearchDirection.y)))
                {
                    aDirection += new Vector3(aSearchDirection.x, 0, aSearchDirection.y);
                }
            }

            return aDirection.normalized;
        }

        /// <summary>
        /// Edge cells join only through FillCoordinate, so they get no mGrid bits and no new timer.
        /// </summary>
        protected override void FillCoordinate(Vector2Int coordinate)
        {
            base.FillCoordinate(coordinate);

            // Within three cells of an edge, the fill recurses outward: x 2 fills 1 and then 0,
            // and with Width 10, x 7 fills 8 and then 9. Near a corner both chains run and both
            // reach the corner cell.
            if (coordinate.x < 3 && coordinate.x > 0)
            {
                FillCoordinate(new Vector2Int(coordinate.x - 1, coordinate.y));
            }
            else if (coordinate.x > Width - 4 && coordinate.x < Width - 1)
            {
                FillCoordinate(new Vector2Int(coordinate.x + 1, coordinate.y));
            }

            if (coordinate.y < 3 && coordinate.y > 0)
            {
                FillCoordinate(new Vector2Int(coordinate.x, coordinate.y - 1));
            }
            else if (coordinate.y > Height - 4 && coordinate.y < Height - 1)
            {
                FillCoordinate(new Vector2Int(coordinate.x, coordinate.y + 1));
            }
        }
    }
}
