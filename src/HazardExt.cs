using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    [RequireComponent(typeof(GridElemental))]
    public class HazardExt : Extension, IMergeable
    {
        [Flags]
        public enum HazardType
        {
            Electricity = 0x1,
            Fire = 0x2,
            Water = 0x4,
            Oil = 0x8,
            Hole = 0x10,
            Spike = 0x20,
            Sand = 0x40,
            Flame = 0x80
        }

        [EnumFlags, Restorable, SerializeField] HazardType m_type;
        [Restorable, SerializeField] HazardType m_fillType;
        [Restorable, SerializeField] float m_triggerInterval = 0.5f;
        [Restorable, SerializeField] GridElemental m_grid;
        [Restorable, SerializeField] GridData m_fillData;
        [Restorable, SerializeField] bool m_autoFill;

        /// <summary>
        /// Source ID per grid cell, indexed [x, y]; allocated on first fill and left null until
        /// then.
        /// </summary>
        private int[,] mSource;
        private List<Vector2Int> mCoordinates = new List<Vector2Int>();
        /// <summary>
        /// Seconds accumulated per entity since its last trigger; an entry exists only while that
        /// entity stays grounded on a filled cell.
        /// </summary>
        private Dictionary<Entity, float> mTriggerMap = new Dictionary<Entity, float>();

        public HazardType Type => m_type;
        public HazardType FillType => m_fillType;
        public GridElemental Grid => m_grid;
        public GridData FillData => m_fillData;

        public override void Initialize()
        {
            // With auto-fill on, every cell whose type shares a bit with the fill type is filled
            // at startup with a duration of 0.
            if (m_autoFill)
            {
                foreach (var c in m_grid.Coordinates)
                {
                    if ((m_grid.GetType(c) & m_fillData.Type) != 0)
                        m_grid.Fill(c, m_fillData.Type, 0f);
                }
            }
        }

        /// <summary>
        /// Tracks how long each entity has stood on a filled cell. An entity fires on its first
        /// grounded frame on a filled cell, then again each time its accumulated time passes
        /// m_triggerInterval. Returns true while the entity is grounded on a filled cell.
        /// </summary>
        public virtual bool Trigger(Entity entity, Vector3 position, bool grounded)
        {
            if (m_grid.IsEmpty) return false;

            if (grounded)
            {
                var c = m_grid.GetCoordinate(position);
                if (m_grid.IsCoordinateFilled(c))
                {
                    float value;
                    if (!mTriggerMap.TryGetValue(entity, out value))
                    {
                        value = 0;
                        mTriggerMap.Add(entity, value);
                    }
                    else
                    {
                        // With an interval of 0.5 and frames of 0.2 seconds, the value runs 0,
                        // 0.2, 0.4, then 0.6 exceeds 0.5 and resets to Mathf.Min(0.5, 0) = 0,
                        // which fires again.
                        if ((value += Time.deltaTime) > m_triggerInterval)
                            value = Mathf.Min(m_triggerInterval, 0);
                        mTriggerMap[entity] = value;
                    }

                    // Both sides get an event, each naming the other as the other party: the
                    // touching entity and the entity owning this extension.
                    if (value == 0)
                    {
                        entity.FireEvent(new EntityEvent.Triggers(position, Entity));
                        Entity.FireEvent(new EntityEvent.Triggers(position, entity));
                    }

                    return true;
                }
            }

            // Leaving the filled cells or the ground drops the timer, so the next contact fires at
            // once.
            mTriggerMap.Remove(entity);

            return false;
        }

        public void Clear(Entity entity)
        {
            mTriggerMap.Remove(entity);
        }

        public void Fill(Vector3 center, Vector3 size, float duration, int sourceID)
        {
            mCoordinates.Clear();
            // The grid writes the affected cells into mCoordinates, and they are stamped with the
            // source ID only when the fill reports success.
            if (m_grid.Fill(m_fillData.Type, center, size, duration, mCoordinates))
            {
                InitSource();
                foreach (var c in mCoordinates)
                    mSource[c.x, c.y] = sourceID;
            }
        }

        public void Fill(Vector3 center, float radius, float duration, int sourceID)
        {
            mCoordinates.Clear();
            if (m_grid.Fill(m_fillData.Type, center, radius, duration, mCoordinates))
            {
                InitSource();
                foreach (var c in mCoordinates)
                    mSource[c.x, c.y] = sourceID;
            }
        }

        public void Clear(Vector3 center, Vector3 size)
        {
            m_grid.Clear(m_fillData.Type, center, size);
        }

        public void Clear(Vector3 center, float radius)
        {
            m_grid.Clear(m_fillData.Type, center, radius);
        }

        public int GetSourceID(Vector2Int coordinate)
        {
            // Returns 0 before any fill has allocated the array.
            return mSource == null ? 0 : mSource[coordinate.x, coordinate.y];
        }

        public void OnGridMerge(Vector2Int coordinate, long type, int sourceID)
        {
            // Merged cells are taken only with auto-fill on and a type sharing a bit with the fill
            // type; the array is allocated before the fill so the ID write cannot hit null.
            if (m_autoFill && (type & m_fillData.Type) != 0)
            {
                InitSource();
                if (m_grid.Fill(coordinate, type, 0f))
                    mSource[coordinate.x, coordinate.y] = sourceID;
            }
        }

        void InitSource()
        {
            if (mSource == null)
                mSource = new int[m_grid.Width, m_grid.Height];
        }
    }
}
