/*
 * Casts a fan, a strip or a single ray of physics raycasts from a point near the Compare With
 * entity and collects the hit entities and surface points. It then keeps the Input entities that
 * were hit and optionally writes the points to a position list. OnStart caches the origin and axes
 * that the raycasts use. The hit sets accumulate across updates and are cleared only in OnEnd.
 */
using BehaviorDesigner.Runtime.Tasks;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor/Filters"), TaskDescription("The ShapeFilter task filters its Input based on proximity to the 'Compare With' Entity within the specified shape.  This task will return Success when the resulting Output is non-empty and Failure otherwise.")]
	public class ShapeFilter : BaseFilter
	{
		/// <summary>
		/// Which fields apply depends on the shape: Cone uses the start and end angles, radius and
		/// space; Rectangle uses width and height; Line uses direction and space.
		/// </summary>
		public class Data
		{	//Note: we have to nest this class for the GenericFieldDrawer to play nicely with the GenericDrawer
			public Shape shape;
			public BehaviorDesigner.Runtime.SharedFloat startAngle;
			public BehaviorDesigner.Runtime.SharedFloat endAngle;
			public BehaviorDesigner.Runtime.SharedFloat radius;
			public BehaviorDesigner.Runtime.SharedFloat width;
			public BehaviorDesigner.Runtime.SharedFloat height;
			public BehaviorDesigner.Runtime.SharedVector3 direction;
			public CoordinateSpace space;
		}

		public enum CoordinateSpace
		{
			World,
			Local,
		}

		public enum Shape
		{
			Cone,
			Rectangle,
			Line,
		}


		[RequiredField, UnityEngine.SerializeField]
		private SharedEntity m_compareWith;

		[UnityEngine.SerializeField]
		private BehaviorDesigner.Runtime.SharedVector3 m_offset;

		[UnityEngine.SerializeField]
		private Space m_offsetSpace;

		[UnityEngine.SerializeField]
		private Data m_data;

		[SharedRequired, UnityEngine.SerializeField]
		protected SharedVector3List m_positionOutput;

		[UnityEngine.SerializeField]
		private LayerMask m_layerMask;


		private HashSet<Entity> mEntities = new HashSet<Entity>();		//cache the entities seen so we don't add duplicates
		private HashSet<Vector3> mPositions = new HashSet<Vector3>();	//cache the collider positions seen so we don't add duplicates
		/// <summary>
		/// Captured once in OnStart, so movement of the compare entity while the task keeps running
		/// is not reflected in later casts.
		/// </summary>
		private Vector3 mRight;
		private Vector3 mForward;
		private Vector3 mPosition;

		/// <summary>
		/// Static buffer shared by every instance; each ray records at most 10 hits and any further
		/// hits are not seen.
		/// </summary>
		private static RaycastHit[] sRaycastResults = new RaycastHit[10];


		public override void OnStart()
		{
			//cache information required for the raycasts
			mRight = m_compareWith.Value.transform.right;
			mForward = m_compareWith.Value.transform.forward;

			var offset = m_offset.Value;
			if (m_offsetSpace == Space.Self)
			{
				// Self space only rotates the offset by the compare entity's transform, so (0,0,1)
				// becomes one unit along its forward axis.
				offset = m_compareWith.Value.transform.TransformDirection(m_offset.Value);
			}
			mPosition = m_compareWith.Value.transform.position + offset;
		}

		public override TaskStatus OnUpdate()
		{
			// Each shape adds to mEntities and mPositions; the code below keeps only the input
			// entities that some ray touched.
			switch (m_data.shape)
			{
				case Shape.Cone:
					CalculateConeHits();
					break;
				case Shape.Rectangle:
					CalculateRectangleHits();
					break;
				case Shape.Line:
					CalculateLineHits();
					break;
			}

			//apply to input
			if (m_input == m_output)
			{
				m_output.RemoveAll(entity => !mEntities.Contains(entity));
			}
			else
			{
				m_output.Value.Clear();

				if (m_input is SharedEntity)
				{
					var entity = m_input as SharedEntity;
					if (mEntities.Contains(entity.Value))
					{
						m_output.Add(entity.Value);
					}
				}
				else if (m_input is SharedEntityList)
				{
					var entityList = m_input as SharedEntityList;
					for (int i = 0; i < entityList.Value.Count; ++i)
					{
						var entity = entityList.Value[i];
						if (mEntities.Contains(entity))
						{
							m_output.Add(entity);
						}
					}
				}
			}

			// Positions are written only when a variable is bound to the position output; it is
			// cleared and refilled in set order.
			if (!m_positionOutput.IsNone)
			{
				m_positionOutput.Clear();
				foreach(var pos in mPositions)
				{
					m_positionOutput.Add(pos);
				}
			}

			return m_output.Count > 0 ? TaskStatus.Success : TaskStatus.Failure;
		}

		/// <summary>
		/// Clearing here instead of in OnUpdate means repeated updates within one run keep the hits
		/// from earlier updates.
		/// </summary>
		public override void OnEnd()
		{
			mEntities.Clear();
			mPositions.Clear();
		}


		private void CalculateConeHits()
		{
			// Every ray starts a quarter unit above the cached origin.
			var startPosition = mPosition + Vector3.up * 0.25f;
			// The span wraps past 360: start 300 and end 60 give 60 - 300 + 360 = 120 degrees.
			float range = m_data.endAngle.Value - m_data.startAngle.Value + (m_data.startAngle.Value > m_data.endAngle.Value ? 360f : 0);
			// One ray every 5 degrees. A 120-degree span casts at offsets 0 to 115, which is 24
			// rays, so the end angle itself is not cast.
			for (int i = 0; i < range; i += 5)
			{
				float angle = (i + m_data.startAngle.Value) % 360.0f;
				// World space rotates world forward by the angle, while Local rotates the cached
				// forward axis about the world up axis.
				var direction = Quaternion.Euler(0.0f, angle, 0.0f) * (m_data.space == CoordinateSpace.World ? Vector3.forward : mForward);
				int hitCount = Physics.RaycastNonAlloc(startPosition, direction, sRaycastResults, m_data.radius.Value, m_layerMask, QueryTriggerInteraction.Collide);
				PopulateLists(startPosition, hitCount);
			}
		}

		private void CalculateRectangleHits()
		{
			var startPosition = mPosition + Vector3.up * 0.25f;
			// Rays are spaced 0.25 units along the right axis across the height, and each is cast
			// forward for the width. A height of 1 gives offsets -0.5, -0.25, 0, 0.25 and 0.5,
			// which is five rays.
			for (float i = -m_data.height.Value / 2f; i <= m_data.height.Value / 2f; i += 0.25f)
			{
				int hitCount = Physics.RaycastNonAlloc(startPosition + mRight * i, mForward, sRaycastResults, m_data.width.Value, m_layerMask, QueryTriggerInteraction.Collide);
				PopulateLists(startPosition, hitCount);
			}
		}

		private void CalculateLineHits()
		{
			var startPosition = mPosition + Vector3.up * 0.25f;
			// The ray's length is the direction vector's magnitude. In Local space the vector is
			// rotated by the compare entity's rotation.
			var direction = m_data.space == CoordinateSpace.World ? m_data.direction.Value : m_compareWith.Value.transform.rotation * m_data.direction.Value;
			int hitCount = Physics.RaycastNonAlloc(startPosition, direction, sRaycastResults, m_data.direction.Value.magnitude, m_layerMask, QueryTriggerInteraction.Collide);
			PopulateLists(startPosition, hitCount);
		}

		/// <summary>
		/// Maps each hit collider to an Entity through its parents and records each entity once. It
		/// then casts again against that same collider, from the given start toward the entity's
		/// position, to get a surface point; if that cast misses, the entity is kept without a
		/// point.
		/// </summary>
		private void PopulateLists(Vector3 startPosition, int hitCount)
		{
			for (int i = 0; i < hitCount; ++i)
			{
				var hit = sRaycastResults[i];
				var entity = hit.transform.GetComponentInParent<Entity>();
				if (entity != null && !mEntities.Contains(entity))
				{
					mEntities.Add(entity);

					var direction = entity.Position - startPosition;
					RaycastHit info;
					if (hit.collider.Raycast(new Ray(startPosition, direction), out info, Mathf.Infinity))
					{
						mPositions.Add(info.point);
					}
				}
			}
		}
	}
}
