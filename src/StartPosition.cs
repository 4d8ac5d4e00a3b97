/*
 * Marks a start point with a direction and priority; both position methods return the transform's
 * world or local position plus the fixed offset.
 */
using UnityEngine;

namespace Landetor
{
	public class StartPosition : MonoBehaviour
	{
		[SerializeField]
		private Direction m_direction;
		[SerializeField]
		private Vector3 m_offset;
		[SerializeField]
		private int m_priority;

		public Direction Direction
		{
			get
			{
				return m_direction;
			}
		}

		public int Priority
		{
			get
			{
				return m_priority;
			}
		}

		public Vector3 GetSpawnPosition(int index)
		{
			return transform.position + m_offset;
		}

		public Vector3 GetLocalSpawnPosition(int index)
		{
			return transform.localPosition + m_offset;
		}
	}
}
