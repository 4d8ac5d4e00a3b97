/*
 * Models a rectangular grid of cells on the world XZ plane, each cell holding a long bitmask of
 * type flags. Initialize seeds the bitmasks from the serialized GridMap and recurses into
 * sub-grids; it must run before any query, since mGrid is created there. A non-master grid finds
 * the first master grid among itself and its ancestors, then ORs its filled cells into the
 * master's cells (Merge) or removes them again (UnMerge, also on disable). The master forwards
 * both to its sub-grids. GetPosition searches this grid for a spot where another grid's footprint
 * meets that grid's Require, Forbid and Adjacent rules.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	public class Grid : MonoBehaviour
	{
		/// <summary>
		/// Per-cell source layout, stored row-major in a flat array so it can be edited and saved.
		/// </summary>
		[Serializable]
		public class GridMap
		{
			public Vector2Int size = Vector2Int.one;

			public GridData[] map = new GridData[1];

			/// <summary>
			/// Row-major index: with size (4,3), cell (2,1) maps to map[2 + 1*4] = map[6].
			/// </summary>
			public GridData this[int x, int y]
			{
				get
				{
					return map[x + y * size.x];
				}
				set
				{
					map[x + y * size.x] = value;
				}
			}

			/// <summary>
			/// Resizes the array to size.x*size.y, keeping existing entries in index order, and
			/// fills any null slot with the first GridData entry from GameData. Because indexing is
			/// row-major, changing size.x remaps entries that were already there.
			/// </summary>
			public void Initialize()
			{
				Array.Resize(ref map, size.x * size.y);
				for (int i = 0; i < size.x * size.y; i++)
				{
					if (map[i] == null)
					{
						map[i] = GameData.Instance.GridData[0];
					}
				}
			}
		}

		private const float kFudge = 0.0001f;

		private const float kCellSize = 1.6f;

		private static int sNextGridID;

		/// <summary>
		/// Marks the grid that others merge into; Merge() and OnDisable search upward for the first
		/// grid with this set.
		/// </summary>
		[SerializeField]
		protected bool m_master;

		[SerializeField]
		protected bool m_unmergeOnDisable;

		[SerializeField]
		protected float m_cellSize = 1.6f;

		/// <summary>
		/// Child grids initialized with this one, which also receive every merge or unmerge of a
		/// grid that is not itself among them.
		/// </summary>
		[SerializeField]
		protected List<Grid> m_subGrids;

		/// <summary>
		/// World-space shift of the grid's centre from the transform; only x and z are read.
		/// </summary>
		[SerializeField]
		protected Vector3 m_offset;

		/// <summary>
		/// Per-axis snap step applied to the transform position in Initialize; a zero vector
		/// disables snapping.
		/// </summary>
		[SerializeField]
		protected Vector2 m_snap;

		[SerializeField]
		protected Color m_gridColor = new Color(1f, 1f, 1f, 0.5f);

		[SerializeField]
		protected GridMap m_source = new GridMap();

		/// <summary>
		/// Placement rules (Adjacent, Require, Forbid) read when this grid is positioned on another
		/// grid by GetPosition.
		/// </summary>
		[SerializeField]
		protected GridData m_data;

		/// <summary>
		/// Current per-cell bitmask indexed [x, y]: the source Type|SubType plus any bits ORed in
		/// by merges.
		/// </summary>
		protected long[,] mGrid;

		/// <summary>
		/// Every cell coordinate. GetPosition shuffles it in place, so its order is not stable.
		/// </summary>
		protected List<Vector2Int> mCoordinates = new List<Vector2Int>();

		/// <summary>
		/// Scratch buffers shared by every grid; GetFilledRects clears and refills them, so their
		/// contents hold only until the next such call.
		/// </summary>
		private static List<Rect> sRects = new List<Rect>(100);

		private static List<Vector2Int> sCoordinates = new List<Vector2Int>(100);

		private static List<long> sTypes = new List<long>(100);

		public virtual int Width
		{
			get
			{
				return m_source.size.x;
			}
		}

		public virtual int Height
		{
			get
			{
				return m_source.size.y;
			}
		}

		public int Id { get; private set; }

		/// <summary>
		/// Ids start at 1, so a zero Id means Initialize has not run.
		/// </summary>
		protected bool Initialized
		{
			get
			{
				return Id > 0;
			}
		}

		public List<Vector2Int> Coordinates
		{
			get
			{
				return mCoordinates;
			}
		}

		public bool Master
		{
			get
			{
				return m_master;
			}
			set
			{
				m_master = value;
			}
		}

		public float CellSize
		{
			get
			{
				return m_cellSize;
			}
		}

		public Vector2 Offset
		{
			get
			{
				return new Vector2(m_offset.x, m_offset.z);
			}
		}

		public GridData Data
		{
			get
			{
				return m_data;
			}
			set
			{
				m_data = value;
			}
		}

		/// <summary>
		/// XMin and YMin are the world corner of cell (0,0): transform minus half the grid extent
		/// plus offset. Width 4 and cell size 1.6 at x 0 give XMin -3.2.
		/// </summary>
		protected float XMin
		{
			get
			{
				return base.transform.position.x - (float)Width * m_cellSize / 2f + m_offset.x;
			}
		}

		protected float YMin
		{
			get
			{
				return base.transform.position.z - (float)Height * m_cellSize / 2f + m_offset.z;
			}
		}

		protected Vector2 Min
		{
			get
			{
				return new Vector2(XMin, YMin);
			}
		}

		/// <summary>
		/// Centre of cell (0,0), half a cell in from Min: the same example gives -2.4, which is
		/// -3.2 + 0.8.
		/// </summary>
		public Vector2 Origin
		{
			get
			{
				return new Vector2(base.transform.position.x + m_offset.x - (float)(Width - 1) / 2f * m_cellSize, base.transform.position.z + m_offset.z - (float)(Height - 1) / 2f * m_cellSize);
			}
		}

		public Vector2 LocalOrigin
		{
			get
			{
				return new Vector2(base.transform.localPosition.x + m_offset.x - (float)(Width - 1) / 2f * m_cellSize, base.transform.localPosition.z + m_offset.z - (float)(Height - 1) / 2f * m_cellSize);
			}
		}

		/// <summary>
		/// The search includes inactive objects and this grid itself, which is passed over as a
		/// non-master; only the nearest master is unmerged.
		/// </summary>
		private void OnDisable()
		{
			if (m_unmergeOnDisable && !m_master)
			{
				Grid[] componentsInParent = GetComponentsInParent<Grid>(true);
				foreach (Grid grid in componentsInParent)
				{
					if (grid.Master)
					{
						grid.UnMerge(this);
						break;
					}
				}
			}
		}

		public virtual void Initialize()
		{
			if (Initialized)
			{
				return;
			}
			// The Id is claimed before the rest runs, so a repeated call, or a cycle through
			// sub-grids, returns early.
			Id = ++sNextGridID;
			// Each axis is rounded to the nearest multiple of its step, halves away from zero:
			// step 0.5 and x 1.3 give 2.6, which rounds to 3 and becomes 1.5. The y position is
			// kept.
			if (m_snap != Vector2.zero)
			{
				double snappedX = (double)(base.transform.position.x * (1f / m_snap.x));
				snappedX = Math.Round(snappedX, MidpointRounding.AwayFromZero);
				snappedX /= (double)(1f / m_snap.x);
				double snappedZ = (double)(base.transform.position.z * (1f / m_snap.y));
				snappedZ = Math.Round(snappedZ, MidpointRounding.AwayFromZero);
				snappedZ /= (double)(1f / m_snap.y);
				base.transform.position = new Vector3((float)snappedX, base.transform.position.y, (float)snappedZ);
			}
			m_source.Initialize();
			// Rebuilt from the source size, which discards any bits merged in earlier.
			mGrid = new long[Width, Height];
			mCoordinates = new List<Vector2Int>(Width * Height);
			for (int i = 0; i < Width; i++)
			{
				for (int j = 0; j < Height; j++)
				{
					if (m_source[i, j] != null)
					{
						mGrid[i, j] = m_source[i, j].Type | m_source[i, j].SubType;
					}
					mCoordinates.Add(new Vector2Int(i, j));
				}
			}
			foreach (Grid subGrid in m_subGrids)
			{
				subGrid.Initialize();
			}
		}

		public void Merge()
		{
			if (m_master)
			{
				return;
			}
			Grid[] componentsInParent = GetComponentsInParent<Grid>(true);
			foreach (Grid grid in componentsInParent)
			{
				if (grid.Master)
				{
					grid.Merge(this);
					break;
				}
			}
		}

		/// <summary>
		/// No bounds check: a coordinate outside the grid throws, unlike IsType.
		/// </summary>
		public long GetType(Vector2Int coordinate)
		{
			return mGrid[coordinate.x, coordinate.y];
		}

		/// <summary>
		/// True if the cell is inside the grid and shares any bit with type; cells outside give
		/// false.
		/// </summary>
		public bool IsType(Vector2Int coordinate, long type)
		{
			return coordinate.x >= 0 && coordinate.y >= 0 && coordinate.x < mGrid.GetLength(0) && coordinate.y < mGrid.GetLength(1) && (mGrid[coordinate.x, coordinate.y] & type) != 0;
		}

		/// <summary>
		/// Tries cells in random order. If some cell here holds all of the placed grid's Adjacent
		/// bits, only cells whose neighbours supply those bits are tried; otherwise adjacency is
		/// ignored. For each cell it collects every footprint placement containing that cell whose
		/// cells all pass the rules. It picks one at random and returns its average cell centre
		/// minus the placed grid's offset. Returns false with zero when grid is null or nothing
		/// fits.
		/// </summary>
		public bool GetPosition(Grid grid, out Vector2 position)
		{
			if (grid != null)
			{
				mCoordinates.Shuffle();
				bool requireAdjacent = false;
				if (grid.Data.Adjacent != 0)
				{
					requireAdjacent = mCoordinates.FindIndex((Vector2Int element) => (mGrid[element.x, element.y] & grid.Data.Adjacent) == grid.Data.Adjacent) != -1;
				}
				foreach (Vector2Int coordinate in mCoordinates)
				{
					if (requireAdjacent && !IsAdjacent(coordinate, grid.Data.Adjacent))
					{
						continue;
					}
					Vector2Int footprintSize = new Vector2Int(grid.Width, grid.Height);
					Vector2Int cell = new Vector2Int(coordinate.x, coordinate.y);
					// Anchors range so the footprint still covers the cell: a 3x2 footprint at
					// cell (4,5) gives anchors x 2..4 and y 4..5, six candidates, with the start
					// clamped at 0.
					Vector2Int start = new Vector2Int(Math.Max(0, cell.x - (footprintSize.x - 1)), Math.Max(0, cell.y - (footprintSize.y - 1)));
					List<List<Vector2Int>> footprints = new List<List<Vector2Int>>();
					for (int i = start.x; i <= cell.x; i++)
					{
						for (int j = start.y; j <= cell.y; j++)
						{
							List<Vector2Int> footprint = new List<Vector2Int>();
							// Cells past the far edges are cut off by Math.Min, so a clipped
							// footprint falls short of the full count and is rejected below.
							for (int k = i; k < Math.Min(Width, i + footprintSize.x); k++)
							{
								for (int l = j; l < Math.Min(Height, j + footprintSize.y); l++)
								{
									// A cell passes when it has a Require bit (if Require is
									// non-zero) and no Forbid bit.
									int score = 0;
									if (grid.Data.Require != 0)
									{
										if ((mGrid[k, l] & grid.Data.Require) != 0)
										{
											if ((mGrid[k, l] & grid.Data.Forbid) == 0)
											{
												score++;
											}
										}
										else
										{
											score--;
										}
									}
									else if ((mGrid[k, l] & grid.Data.Forbid) == 0)
									{
										score++;
									}
									else
									{
										score--;
									}
									if (score > 0)
									{
										footprint.Add(new Vector2Int(k, l));
									}
								}
							}
							if (footprint.Count == footprintSize.x * footprintSize.y)
							{
								footprints.Add(footprint);
							}
						}
					}
					if (footprints.Count <= 0)
					{
						continue;
					}
					List<Vector2Int> chosen = footprints[Rand.Range(0, footprints.Count)];
					// Subtracting the offset puts the placed grid's shifted area, not its
					// transform, on the footprint.
					position = GetAverageWorldPosition(chosen) - grid.Offset;
					return true;
				}
			}
			position = Vector2.zero;
			return false;
		}

		public bool GetPosition(Grid grid, out Vector3 position)
		{
			Vector2 planarPosition;
			if (GetPosition(grid, out planarPosition))
			{
				position = new Vector3(planarPosition.x, 0f, planarPosition.y);
				return true;
			}
			position = Vector3.zero;
			return false;
		}

		public Vector2Int GetCoordinate(Vector2 position)
		{
			// Inverse of GetWorldPosition. The small fudge keeps a point on a cell boundary from
			// flooring into the previous cell through float error: a point computed as 0.99999
			// cells gives cell 1.
			float cellX = (position.x - XMin) / m_cellSize;
			float cellY = (position.y - YMin) / m_cellSize;
			return new Vector2Int(Mathf.FloorToInt(cellX + 0.0001f), Mathf.FloorToInt(cellY + 0.0001f));
		}

		public Vector2Int GetCoordinate(Vector3 position)
		{
			return GetCoordinate(new Vector2(position.x, position.z));
		}

		/// <summary>
		/// World centre of the cell at height 0; equal to GetWorldPosition, since Origin is Min
		/// plus half a cell.
		/// </summary>
		public Vector3 GetPosition(Vector2Int coordinate)
		{
			Vector2 centre = Origin + new Vector2((float)coordinate.x * m_cellSize, (float)coordinate.y * m_cellSize);
			return new Vector3(centre.x, 0f, centre.y);
		}

		/// <summary>
		/// Each filled cell of the other grid becomes a world rect. Its min maps to the first
		/// covered cell, and its max, lying on the next boundary, to the exclusive end. Covered
		/// cells outside this grid are skipped. Every covered cell gets the other cell's bits ORed
		/// in, and each IMergeable on this object is told the cell, the bits and the merging grid's
		/// Id.
		/// </summary>
		public void Merge(Grid grid)
		{
			if (grid == null || grid == this)
			{
				return;
			}
			if (grid.GetFilledRects(sRects, sTypes))
			{
				for (int i = 0; i < sRects.Count; i++)
				{
					Rect rect = sRects[i];
					Vector2Int minCoordinate = GetCoordinate(rect.min);
					Vector2Int maxCoordinate = GetCoordinate(rect.max);
					for (int j = minCoordinate.x; j < maxCoordinate.x; j++)
					{
						for (int k = minCoordinate.y; k < maxCoordinate.y; k++)
						{
							if (j < 0 || j >= Width || k < 0 || k >= Height)
							{
								continue;
							}
							mGrid[j, k] |= sTypes[i];
							IMergeable[] components = GetComponents<IMergeable>();
							foreach (IMergeable mergeable in components)
							{
								mergeable.OnGridMerge(new Vector2Int(j, k), sTypes[i], grid.Id);
							}
						}
					}
				}
			}
			// When the merged grid is not one of this grid's sub-grids, the same merge is applied
			// to each sub-grid.
			if (!m_subGrids.Contains(grid))
			{
				foreach (Grid subGrid in m_subGrids)
				{
					subGrid.Merge(grid);
				}
			}
		}

		/// <summary>
		/// Uses the same rect-to-cell mapping and sub-grid forwarding as Merge.
		/// </summary>
		public void UnMerge(Grid grid)
		{
			if (grid == null || grid == this)
			{
				return;
			}
			if (grid.GetFilledRects(sRects, sTypes))
			{
				for (int i = 0; i < sRects.Count; i++)
				{
					Rect rect = sRects[i];
					Vector2Int minCoordinate = GetCoordinate(rect.min);
					Vector2Int maxCoordinate = GetCoordinate(rect.max);
					for (int j = minCoordinate.x; j < maxCoordinate.x; j++)
					{
						for (int k = minCoordinate.y; k < maxCoordinate.y; k++)
						{
							if (j >= 0 && j < Width && k >= 0 && k < Height)
							{
								// Bits the merge added are cleared; the cell's own source bits are kept.
								long sourceBits = (m_source[j, k] != null) ? (m_source[j, k].Type | m_source[j, k].SubType) : 0L;
								mGrid[j, k] &= ~(sTypes[i] & ~sourceBits);
							}
						}
					}
				}
			}
			if (!m_subGrids.Contains(grid))
			{
				foreach (Grid subGrid in m_subGrids)
				{
					subGrid.UnMerge(grid);
				}
			}
		}

		/// <summary>
		/// A cell counts as filled when its bitmask is non-zero. The two lists stay parallel, with
		/// one entry per filled cell. Returns false when no cell is filled.
		/// </summary>
		protected bool GetFilledRects(List<Rect> rects, List<long> types)
		{
			rects.Clear();
			types.Clear();
			foreach (Vector2Int coordinate in mCoordinates)
			{
				long cellType = mGrid[coordinate.x, coordinate.y];
				if (cellType != 0)
				{
					rects.Add(new Rect
					{
						size = Vector2.one * m_cellSize,
						center = GetWorldPosition(coordinate)
					});
					types.Add(cellType);
				}
			}
			return rects.Count > 0;
		}

		protected Vector2 GetWorldPosition(Vector2Int coordinate)
		{
			// Cell centre in world XZ: Min plus (index + 0.5) cells on each axis.
			return Min + new Vector2((float)coordinate.x * m_cellSize + m_cellSize / 2f, (float)coordinate.y * m_cellSize + m_cellSize / 2f);
		}

		protected Vector2 GetAverageWorldPosition(List<Vector2Int> coordinates)
		{
			Vector2 sum = Vector2.zero;
			foreach (Vector2Int coordinate in coordinates)
			{
				sum += GetWorldPosition(coordinate);
			}
			return sum / (float)coordinates.Count;
		}

		/// <summary>
		/// Four-way neighbours clipped to the grid; returns false only for a 1x1 grid.
		/// </summary>
		protected bool GetAdjacentCoordinates(Vector2Int coordinate, List<Vector2Int> results)
		{
			results.Clear();
			if (coordinate.x > 0)
			{
				results.Add(new Vector2Int(coordinate.x - 1, coordinate.y));
			}
			if (coordinate.x < Width - 1)
			{
				results.Add(new Vector2Int(coordinate.x + 1, coordinate.y));
			}
			if (coordinate.y > 0)
			{
				results.Add(new Vector2Int(coordinate.x, coordinate.y - 1));
			}
			if (coordinate.y < Height - 1)
			{
				results.Add(new Vector2Int(coordinate.x, coordinate.y + 1));
			}
			return results.Count > 0;
		}

		/// <summary>
		/// True when the union of the neighbours' bits holds every bit of type, even if no single
		/// neighbour has them all: type 0b101 with neighbours 0b001 and 0b100 passes. Overwrites
		/// the shared sCoordinates buffer.
		/// </summary>
		protected bool IsAdjacent(Vector2Int coordinate, long type)
		{
			long neighbourBits = 0L;
			if (GetAdjacentCoordinates(coordinate, sCoordinates))
			{
				foreach (Vector2Int neighbour in sCoordinates)
				{
					neighbourBits |= mGrid[neighbour.x, neighbour.y];
				}
			}
			return (neighbourBits & type) == type;
		}

		public Grid()
			: base()
		{
		}
	}
}
