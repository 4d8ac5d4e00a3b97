/*
 * Keeps a per-cell fill state on top of the base grid's type bits and draws each filled cell as a
 * quad in one mesh, whose vertices Initialize builds once. A Fill call checks two forbid masks,
 * ORs the type into mGrid, sets an expiry time and writes the cell's six triangle indices. The
 * Clear overloads remove type bits and zero those indices. Update expires timed cells, plays or
 * stops a sound, and pushes the triangle array to the mesh only on frames where something changed.
 * Circle fills can instead flood through connected cells that already carry the type, either at
 * once or in waves spaced by m_fillDelay. Initialize must run before any fill, since it allocates
 * every per-cell array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class GridElemental : Grid
    {
        /// <summary>
        /// True when no cell is drawn; mGrid bits can still be set, since timeouts and Clear()
        /// leave them.
        /// </summary>
        public bool IsEmpty => mFilledCoordinates.Count == 0;

        /// <summary>
        /// Type bits that make Fill refuse a cell; a Type of exactly 1 switches this check off.
        /// </summary>
        [SerializeField]
        private GridData m_forbid;
        /// <summary>
        /// A second blocking mask, checked the same way as m_forbid.
        /// </summary>
        [SerializeField]
        private GridData m_forbid2;
        [SerializeField]
        private MeshFilter m_meshFilter;
        [SerializeField]
        private AudioExt m_audioExt;
        /// <summary>
        /// Event played through m_audioExt while any cell is filled; if it is empty, no sound is
        /// played or stopped.
        /// </summary>
        [FMODUnity.EventRef]
        [SerializeField]
        private string m_audio;
        /// <summary>
        /// Positive: circle fills spread in waves this many seconds apart. Zero: the whole
        /// connected region floods in one call. Negative: only the circle's own cells are filled.
        /// </summary>
        [SerializeField]
        public float m_fillDelay = 0.1f;

        /// <summary>
        /// Static, so all instances share it; FloodFill empties it at the start and drains it
        /// before returning.
        /// </summary>
        private static Stack<Vector2Int> sStack = new Stack<Vector2Int>(100); // Use Stack as collection
        /// <summary>
        /// Static scratch list that Update and the area queries reuse, so its contents hold only
        /// until the next such call.
        /// </summary>
        private static List<Vector2Int> sCoordinates = new List<Vector2Int>(100);

        /// <summary>
        /// Set whenever mTriangles changes; Update then uploads the array once and resets the flag.
        /// </summary>
        private bool mNeedsUpdate;

        /// <summary>
        /// Six indices per cell, for two triangles; an all-zero slot draws nothing, and that is how
        /// empty cells are hidden.
        /// </summary>
        private int[] mTriangles;
        /// <summary>
        /// Visited marks for the flood fills; reset at the start of each flood, and per cell by
        /// ClearCoordinate.
        /// </summary>
        private bool[,] mFillTracker;

        /// <summary>
        /// Per-cell expiry in Time.time seconds; Update expires positive values, and zero or
        /// negative values never expire.
        /// </summary>
        protected float[,] mTimeTracker;
        /// <summary>
        /// The cells whose triangles are currently written into mTriangles.
        /// </summary>
        protected HashSet<Vector2Int> mFilledCoordinates;

        public override void Initialize()
        {
            // Allocation runs once; a later Initialize only reaches the base call.
            if (!Initialized)
            {
                mNeedsUpdate = true;

                mTriangles = new int[Width * Height * 6];
                mFillTracker = new bool[Width, Height];
                mTimeTracker = new float[Width, Height];
                mFilledCoordinates = new HashSet<Vector2Int>();

                // One vertex per cell corner: a 4×3 grid has 5×4 = 20 vertices, stored row by row
                // with a stride of Width + 1, which FillCoordinate relies on.
                Vector3[] aVertexArray = new Vector3[(Width + 1) * (Height + 1)];
                Vector2[] aUVArray = new Vector2[(Width + 1) * (Height + 1)];
                int aIndex = 0;

                for (int aY = 0; aY <= Height; aY++)
                {
                    for (int aX = 0; aX <= Width; aX++)
                    {
                        // Offset by minus half a cell on both axes, so with cell size 1, vertex
                        // (0, 0) lies at LocalOrigin − (0.5, 0.5) in the x–z plane.
                        aVertexArray[aIndex] = new Vector3(LocalOrigin.x + aX * m_cellSize - (m_cellSize / 2), 0, LocalOrigin.y + aY * m_cellSize - (m_cellSize / 2));
                        // UVs run from 0 to 1 across the whole grid, so one texture stretches over
                        // all cells.
                        aUVArray[aIndex] = new Vector2((float)aX / Width, (float)aY / Height);
                        aIndex++;
                    }
                }

                // Vertices are set only here; later changes replace only the triangle list.
                m_meshFilter.mesh.vertices = aVertexArray;
                m_meshFilter.mesh.uv = aUVArray;
            }

            base.Initialize();
        }

        protected virtual void Update()
        {
            // The filled set is copied first because ClearCoordinate removes from it, and a
            // HashSet cannot change while a foreach runs over it.
            sCoordinates.Clear();
            HashSetExtensions.CopyTo(mFilledCoordinates, sCoordinates);

            foreach (var aCoordinate in sCoordinates)
            {
                float aTime = mTimeTracker[aCoordinate.x, aCoordinate.y];

                // Zero or negative times mark cells with no expiry. This path leaves the cell's
                // mGrid bits set, unlike the Clear overloads.
                if (aTime > 0 && Time.time > aTime)
                {
                    ClearCoordinate(aCoordinate, true);
                    mNeedsUpdate = true;
                }
            }

            if (mNeedsUpdate)
            {
                // The sound follows the filled state only on frames where something changed: it
                // plays while any cell stays filled and stops when none do.
                if (m_audioExt != null && !string.IsNullOrEmpty(m_audio))
                {
                    if (mFilledCoordinates.Count > 0)
                    {
                        m_audioExt.Play(m_audio);
                    }
                    else
                    {
                        m_audioExt.Stop(m_audio);
                    }
                }

                mNeedsUpdate = false;
                // Assigning the whole array sends every cell again, so many changes in one frame
                // cost a single upload.
                m_meshFilter.mesh.triangles = mTriangles;
            }
        }

        public virtual bool IsCoordinateFilled(Vector2Int coordinate)
        {
            // Reads the drawn set, not mGrid, so cells filled only through FillCoordinate count,
            // and a coordinate outside the grid returns false.
            return mFilledCoordinates.Contains(coordinate);
        }

        /// <summary>
        /// The coordinate must lie inside the grid, because it indexes the arrays with no bounds
        /// check. Returns false when a forbid mask shares a bit with the cell.
        /// </summary>
        public bool Fill(Vector2Int coordinate, long type, float duration)
        {
            if (m_forbid.Type != 1 && (mGrid[coordinate.x, coordinate.y] & m_forbid.Type) != 0)
            {
                return false;
            }

            if (m_forbid2.Type != 1 && (mGrid[coordinate.x, coordinate.y] & m_forbid2.Type) != 0)
            {
                return false;
            }

            mGrid[coordinate.x, coordinate.y] |= type;
            // A positive duration only extends a timer: with an expiry of 10 s, Time.time 5 and
            // duration 3, Max(10, 8) keeps 10. It also turns a permanent cell into a timed one. A
            // zero or negative duration is stored as is, which makes the cell permanent.
            mTimeTracker[coordinate.x, coordinate.y] = duration > 0 ? Mathf.Max(mTimeTracker[coordinate.x, coordinate.y], Time.time + duration) : duration;

            FillCoordinate(coordinate);
            mNeedsUpdate = true;

            return true;
        }

        /// <summary>
        /// Returns true whenever the rectangle covers any grid cell, even if every Fill was
        /// refused. Accepted cells are appended to filledCoordinates, which is not cleared first.
        /// </summary>
        public bool Fill(long type, Vector3 center, Vector3 size, float duration, List<Vector2Int> filledCoordinates)
        {
            if (GetCoordinatesInRectangle(center, size, sCoordinates))
            {
                foreach (var aCoordinate in sCoordinates)
                {
                    if (Fill(aCoordinate, type, duration))
                    {
                        filledCoordinates.Add(aCoordinate);
                    }
                }

                return true;
            }

            return false;
        }

        public bool Fill(long type, Vector3 center, float radius, float duration, List<Vector2Int> filledCoordinates)
        {
            if (GetCoordinatesInCircle(center, radius, sCoordinates))
            {
                // The delayed path adds nothing to filledCoordinates; its cells fill over later
                // frames.
                if (m_fillDelay > 0f)
                {
                    FloodFillDelayed(sCoordinates, type, duration);
                }
                else
                {
                    foreach (var aCoordinate in sCoordinates)
                    {
                        if (m_fillDelay == 0f)
                        {
                            // FloodFill enters only cells that already hold a type bit. Circle
                            // cells without one stay empty, while connected cells outside the
                            // circle get filled.
                            FloodFill(aCoordinate, type, duration, filledCoordinates);
                        }
                        else if (Fill(aCoordinate, type, duration))
                        {
                            filledCoordinates.Add(aCoordinate);
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes type from circle cells that hold any of its bits and hides them. The mesh is
        /// marked for update whenever the circle covers a cell, even if nothing changed.
        /// </summary>
        public void Clear(long type, Vector3 center, float radius)
        {
            if (GetCoordinatesInCircle(center, radius, sCoordinates))
            {
                foreach (var aCoordinate in sCoordinates)
                {
                    if ((mGrid[aCoordinate.x, aCoordinate.y] & type) != 0)
                    {
                        // XOR flips every bit of type; for a single-bit type just found set, this
                        // removes that bit.
                        mGrid[aCoordinate.x, aCoordinate.y] ^= type;

                        ClearCoordinate(aCoordinate, false);
                    }
                }

                mNeedsUpdate = true;
            }
        }

        public void Clear(long type, Vector3 center, Vector3 size)
        {
            if (GetCoordinatesInRectangle(center, size, sCoordinates))
            {
                foreach (var aCoordinate in sCoordinates)
                {
                    if ((mGrid[aCoordinate.x, aCoordinate.y] & type) != 0)
                    {
                        mGrid[aCoordinate.x, aCoordinate.y] ^= type;

                        ClearCoordinate(aCoordinate, false);
                    }
                }

                mNeedsUpdate = true;
            }
        }

        /// <summary>
        /// Hides every cell and drops all timers but leaves mGrid's type bits, so a later FloodFill
        /// can still spread through them. Before Initialize it does nothing.
        /// </summary>
        public void Clear()
        {
            if (Initialized)
            {
                mNeedsUpdate = true;

                Array.Clear(mTriangles, 0, mTriangles.Length);
                Array.Clear(mFillTracker, 0, mFillTracker.Length);
                Array.Clear(mTimeTracker, 0, mTimeTracker.Length);
                mFilledCoordinates.Clear();
            }
        }

        /// <summary>
        /// Spreads only through cells that already carry a type bit; every cell inside the grid
        /// may be entered.
        /// </summary>
        private void FloodFill(Vector2Int coordinate, long type, float duration, List<Vector2Int> filledCoordinates)
        {
            // Reset on every call, so when Fill loops over a circle, cells reached from an earlier
            // circle cell are walked again.
            Array.Clear(mFillTracker, 0, mFillTracker.Length);

            sStack.Clear();
            sStack.Push(coordinate);

            while (sStack.Count > 0)
            {
                coordinate = sStack.Pop();

                // Out-of-grid neighbours are pushed unchecked below and dropped here when popped.
                if (coordinate.x < Width && coordinate.x >= 0 && coordinate.y < Height && coordinate.y >= 0)
                {
                    if ((mGrid[coordinate.x, coordinate.y] & type) != 0 && !mFillTracker[coordinate.x, coordinate.y])
                    {
                        // Marked before Fill, so a cell that a forbid mask refuses is still not
                        // revisited.
                        mFillTracker[coordinate.x, coordinate.y] = true;

                        // Neighbours are pushed whether or not Fill succeeded, so the walk passes
                        // through refused cells that carry the type.
                        if (Fill(coordinate, type, duration))
                        {
                            filledCoordinates.Add(coordinate);
                        }

                        sStack.Push(new Vector2Int(coordinate.x - 1, coordinate.y));
                        sStack.Push(new Vector2Int(coordinate.x + 1, coordinate.y));
                        sStack.Push(new Vector2Int(coordinate.x, coordinate.y - 1));
                        sStack.Push(new Vector2Int(coordinate.x, coordinate.y + 1));
                    }
                }
            }
        }

        private void FloodFillDelayed(List<Vector2Int> coordinates, long type, float duration)
        {
            Array.Clear(mFillTracker, 0, mFillTracker.Length);

            // StartCoroutine runs the first wave at once, up to its first yield, so the shared
            // sCoordinates list is read before another call can refill it.
            StartCoroutine(FloodFillRecursive(sCoordinates, type, duration));
        }

        /// <summary>
        /// Each call handles one wave: it gathers the in-grid neighbours of every cell it entered,
        /// waits m_fillDelay seconds, and starts a new coroutine for that list. It stops once a
        /// wave enters no cell. A list can hold a cell more than once; the tracker check skips
        /// repeats.
        /// </summary>
        private IEnumerator FloodFillRecursive(List<Vector2Int> coordinates, long type, float duration)
        {
            List<Vector2Int> aNeighbors = new List<Vector2Int>();

            foreach (var aCoordinate in coordinates)
            {
                if (aCoordinate.x < Width && aCoordinate.x >= 0 && aCoordinate.y < Height && aCoordinate.y >= 0)
                {
                    if ((mGrid[aCoordinate.x, aCoordinate.y] & type) != 0 && !mFillTracker[aCoordinate.x, aCoordinate.y])
                    {
                        mFillTracker[aCoordinate.x, aCoordinate.y] = true;

                        Fill(aCoordinate, type, duration);

                        // Appends without clearing, so the next wave collects neighbours from
                        // every cell in this one.
                        GetNeighbors(aCoordinate, aNeighbors);
                    }
                }
            }

            if (aNeighbors.Count > 0)
            {
                yield return new WaitForSeconds(m_fillDelay);

                StartCoroutine(FloodFillRecursive(aNeighbors, type, duration));
            }
        }

        /// <summary>
        /// Radius is measured in cells, because both points are cell coordinates. With radius 1,
        /// the centre and its four edge neighbours match (distance 1), but diagonals (about 1.41)
        /// do not. The results replace the list's contents.
        /// </summary>
        private bool GetCoordinatesInCircle(Vector3 center, float radius, List<Vector2Int> results)
        {
            results.Clear();

            Vector2Int aStart = GetCoordinate(new Vector2(center.x, center.z));

            foreach (var aCoordinate in mCoordinates)
            {
                if (Vector2Int.Distance(aStart, aCoordinate) <= radius)
                {
                    results.Add(aCoordinate);
                }
            }

            return results.Count > 0;
        }

        /// <summary>
        /// size acts as a half-extent in world units on x and z. With size.x 1.5 and cell size 1,
        /// CeilToInt gives 2 and aX runs from start−2 to start+1, which is four columns. Cells
        /// outside the grid are skipped.
        /// </summary>
        private bool GetCoordinatesInRectangle(Vector3 center, Vector3 size, List<Vector2Int> results)
        {
            results.Clear();

            Vector2Int aStart = GetCoordinate(center);

            for (int aX = aStart.x - Mathf.CeilToInt(size.x / m_cellSize); aX < aStart.x + Mathf.CeilToInt(size.x / m_cellSize); aX++)
            {
                for (int aY = aStart.y - Mathf.CeilToInt(size.z / m_cellSize); aY < aStart.y + Mathf.CeilToInt(size.z / m_cellSize); aY++)
                {
                    if (aX >= 0 && aX < Width && aY >= 0 && aY < Height)
                    {
                        results.Add(new Vector2Int(aX, aY));
                    }
                }
            }

            return results.Count > 0;
        }

        /// <summary>
        /// Adds up to four in-grid edge neighbours without clearing the list; the return reflects
        /// the list's total count, not just this call's additions.
        /// </summary>
        private bool GetNeighbors(Vector2Int coordinate, List<Vector2Int> neighbors)
        {
            if (coordinate.x < Width - 1)
            {
                neighbors.Add(new Vector2Int(coordinate.x + 1, coordinate.y));
            }

            if (coordinate.x > 0)
            {
                neighbors.Add(new Vector2Int(coordinate.x - 1, coordinate.y));
            }

            if (coordinate.y < Height - 1)
            {
                neighbors.Add(new Vector2Int(coordinate.x, coordinate.y + 1));
            }

            if (coordinate.y > 0)
            {
                neighbors.Add(new Vector2Int(coordinate.x, coordinate.y - 1));
            }

            return neighbors.Count > 0;
        }

        protected virtual void FillCoordinate(Vector2Int coordinate)
        {
            // Cell (x, y) owns six index slots starting at (y × Width + x) × 6.
            int aTrisIndex = ((coordinate.y * Width) + coordinate.x) * 6;
            // y × Width + x + y equals y × (Width + 1) + x, the cell's lower-left vertex in the
            // row-major vertex array. With Width 4, cell (1, 2) gets slot 54 and vertex 11.
            int aQuadIndex = ((coordinate.y * Width) + coordinate.x) + coordinate.y;

            // Two triangles, (q, q+Width+1, q+1) and (q+1, q+Width+1, q+Width+2); for q 11 and
            // Width 4 these are 11,16,12 and 12,16,17.
            mTriangles[aTrisIndex] = aQuadIndex;
            mTriangles[aTrisIndex + 3] = mTriangles[aTrisIndex + 2] = aQuadIndex + 1;
            mTriangles[aTrisIndex + 4] = mTriangles[aTrisIndex + 1] = aQuadIndex + Width + 1;
            mTriangles[aTrisIndex + 5] = aQuadIndex + Width + 2;

            mFilledCoordinates.Add(coordinate);
        }

        /// <summary>
        /// Zeroing the six slots collapses both triangles onto vertex 0. The cell's visited mark
        /// and timer are reset too, but mGrid is not touched here.
        /// </summary>
        protected virtual void ClearCoordinate(Vector2Int coordinate, bool timeout)
        {
            int aTrisIndex = ((coordinate.y * Width) + coordinate.x) * 6;

            mTriangles[aTrisIndex] = 0;
            mTriangles[aTrisIndex + 3] = mTriangles[aTrisIndex + 2] = 0;
            mTriangles[aTrisIndex + 4] = mTriangles[aTrisIndex + 1] = 0;
            mTriangles[aTrisIndex + 5] = 0;
            mFillTracker[coordinate.x, coordinate.y] = false;
            mTimeTracker[coordinate.x, coordinate.y] = 0;

            mFilledCoordinates.Remove(coordinate);
        }
    }
}
