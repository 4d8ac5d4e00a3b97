/*
 * Chooses and spawns one tile prefab for the cell under this object, based on which of its eight
 * neighbours in the master grid carry this grid's type. Spawn finds the master among the parent
 * grids and builds a neighbour mask. GetDirection reduces that mask to one direction or a Center
 * combination, and a random TileData whose direction equals it, or is All, is spawned. m_spawnOn
 * decides whether this happens on Start or through a later outside call to Spawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class GridTiling : Grid
    {
        /// <summary>
        /// Bit flags; GetDirection yields a single edge or corner bit, or Center combined with
        /// corner bits.
        /// </summary>
        [Flags]
        public enum Direction
        {
            N = 1 << 0,
            S = 1 << 1,
            E = 1 << 2,
            W = 1 << 3,
            NW = 1 << 4,
            SW = 1 << 5,
            NE = 1 << 6,
            SE = 1 << 7,
            Center = 1 << 8,
            /// <summary>
            /// Marks a TileData that matches any computed direction.
            /// </summary>
            All = 1 << 9,
        }

        public enum SpawnType
        {
            Start,
            LoadComplete,
        }

        [Serializable]
        public class TileData
        {
            /// <summary>
            /// Compared for equality in Spawn, so an entry with several bits matches only that
            /// exact combination.
            /// </summary>
            [EnumFlags]
            public Direction direction;
            public Entity prefab;
        }

        /// <summary>
        /// Start spawns once in Start; LoadComplete spawns nothing until Spawn is called.
        /// </summary>
        [SerializeField]
        private SpawnType m_spawnOn;
        [SerializeField]
        private List<TileData> m_tiles;

        private void Start()
        {
            if (m_spawnOn == SpawnType.Start)
            {
                // Switched first so the check in Spawn() passes; any later call to Spawn() spawns
                // again.
                m_spawnOn = SpawnType.LoadComplete;

                Spawn();
            }
        }

        public void Spawn()
        {
            if (m_spawnOn == SpawnType.LoadComplete)
            {
                // Some parent Grid must have Master set, because Array.Find returns null otherwise
                // and the next line would throw.
                Grid aMaster = Array.Find(gameObject.GetComponentsInParent<Grid>(true), element => element.Master);

                Vector2Int aCoordinate = aMaster.GetCoordinate(transform.position + m_offset);

                Direction aDirection = GetDirection(aCoordinate, aMaster);

                Spawn(aDirection);
            }
        }

        private void Spawn(Direction direction)
        {
            List<TileData> aTileDatas = m_tiles.FindAll(element => element.direction == Direction.All || element.direction == direction);

            if (aTileDatas.Count > 0)
            {
                Entity aEntity = aTileDatas[Rand.Range(0, aTileDatas.Count)].prefab;

                Grid aGrid = aEntity.GetComponent<Grid>();

                // Single-cell prefabs go to the position GetPosition reports when it succeeds;
                // larger prefabs, or a failed lookup, use this object's position.
                if (aGrid.Width * aGrid.Height == 1 && GetPosition(aGrid, out Vector3 aPosition))
                {
                    Game.Instance.Simulation.SpawnEntity(aEntity, aPosition, Quaternion.identity, -1, null, transform.parent);
                }
                else
                {
                    Game.Instance.Simulation.SpawnEntity(aEntity, transform.position, Quaternion.identity, -1, null, transform.parent);
                }
            }
        }

        private Direction GetDirection(Vector2Int coordinate, Grid master)
        {
            // First pass: one bit per neighbour in the master grid that carries m_data.Type; cells
            // beyond the edge count as absent.
            Direction aDirections = 0;

            if (coordinate.y < master.Height - 1 && master.IsType(new Vector2Int(coordinate.x, coordinate.y + 1), m_data.Type))
            {
                aDirections |= Direction.N;
            }
            if (coordinate.y > 0 && master.IsType(new Vector2Int(coordinate.x, coordinate.y - 1), m_data.Type))
            {
                aDirections |= Direction.S;
            }
            if (coordinate.x < master.Width - 1 && master.IsType(new Vector2Int(coordinate.x + 1, coordinate.y), m_data.Type))
            {
                aDirections |= Direction.E;
            }
            if (coordinate.x > 0 && master.IsType(new Vector2Int(coordinate.x - 1, coordinate.y), m_data.Type))
            {
                aDirections |= Direction.W;
            }
            if (coordinate.x > 0 && coordinate.y < master.Height - 1 && master.IsType(new Vector2Int(coordinate.x - 1, coordinate.y + 1), m_data.Type))
            {
                aDirections |= Direction.NW;
            }
            if (coordinate.x > 0 && coordinate.y > 0 && master.IsType(new Vector2Int(coordinate.x - 1, coordinate.y - 1), m_data.Type))
            {
                aDirections |= Direction.SW;
            }
            if (coordinate.x < master.Width - 1 && coordinate.y < master.Height - 1 && master.IsType(new Vector2Int(coordinate.x + 1, coordinate.y + 1), m_data.Type))
            {
                aDirections |= Direction.NE;
            }
            if (coordinate.x < master.Width - 1 && coordinate.y > 0 && master.IsType(new Vector2Int(coordinate.x + 1, coordinate.y - 1), m_data.Type))
            {
                aDirections |= Direction.SE;
            }

            // Second pass: the first missing edge, in the order N, S, E, W, wins, and then a
            // missing flank or corner turns it into a corner. With N absent and E absent the
            // result is NE; with N absent, E and SE present, and W absent, it is NW.
            Direction aDirection = 0;

            if ((aDirections & Direction.N) == 0)
            {
                aDirection = Direction.N;

                if ((aDirections & Direction.SE) == 0 || (aDirections & Direction.E) == 0)
                {
                    aDirection = Direction.NE;
                }
                else if ((aDirections & Direction.SW) == 0 || (aDirections & Direction.W) == 0)
                {
                    aDirection = Direction.NW;
                }
            }
            else if ((aDirections & Direction.S) == 0)
            {
                aDirection = Direction.S;

                if ((aDirections & Direction.NE) == 0 || (aDirections & Direction.E) == 0)
                {
                    aDirection = Direction.SE;
                }
                else if ((aDirections & Direction.NW) == 0 || (aDirections & Direction.W) == 0)
                {
                    aDirection = Direction.SW;
                }
            }
            else if ((aDirections & Direction.E) == 0)
            {
                aDirection = Direction.E;

                // Only SW and NW are checked here: with N and S present and E absent, a missing SW
                // gives SE.
                if ((aDirections & Direction.SW) == 0)
                {
                    aDirection = Direction.SE;
                }
                else if ((aDirections & Direction.NW) == 0)
                {
                    aDirection = Direction.NE;
                }
            }
            else if ((aDirections & Direction.W) == 0)
            {
                aDirection = Direction.W;

                if ((aDirections & Direction.SE) == 0)
                {
                    aDirection = Direction.SW;
                }
                else if ((aDirections & Direction.NE) == 0)
                {
                    aDirection = Direction.NW;
                }
            }
            else
            {
                // All four edges are present, so Center gains the corner opposite each missing
                // corner; with only NW and SE missing, the result is Center | SE | NW.
                aDirection = Direction.Center;

                if ((aDirections & Direction.NW) == 0)
                {
                    aDirection |= Direction.SE;
                }
                if ((aDirections & Direction.SW) == 0)
                {
                    aDirection |= Direction.NE;
                }
                if ((aDirections & Direction.NE) == 0)
                {
                    aDirection |= Direction.SW;
                }
                if ((aDirections & Direction.SE) == 0)
                {
                    aDirection |= Direction.NW;
                }
            }

            return aDirection;
        }
    }
}
