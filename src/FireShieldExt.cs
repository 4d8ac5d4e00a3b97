/*
 * Keeps m_count fireball entities as children of this transform, arranged in a ring. Setup and
 * Enable spawn fireballs up to that count. Destroy and Disable destroy all of them and empty
 * mFireballs, so a later Enable builds a fresh set.
 */
using Landetor;
using UnityEngine;

namespace Landetor
{
	public class FireShieldExt : Extension
	{
		// Serialized

		[UnityEngine.SerializeField]
		private float m_radius;

		[UnityEngine.SerializeField]
		private Entity m_fireball;

		[UnityEngine.SerializeField]
		private int m_count;

		// Memory

		private System.Collections.Generic.List<Entity> mFireballs = new System.Collections.Generic.List<Entity>();

		public override void Setup()
		{
			SpawnFireballs();
		}

		public override void Destroy()
        {
			DespawnFireballs();
		}

		public override void Enable()
		{
			SpawnFireballs();
		}
		
		public override void Disable()
		{
			DespawnFireballs();
		}

		// Self

		private void SpawnFireballs()
        {
			// Brings the list to m_count by spawning at the local origin or by removing from the
			// end, then re-spaces the ring. When the counts already match, nothing is
			// repositioned.
			if (m_count > mFireballs.Count)
            {
				while (m_count > mFireballs.Count)
				{
					Entity fireball = Game.Instance.Simulation.SpawnEntity(m_fireball, Vector3.zero, Quaternion.identity, -1, Entity, transform);
					mFireballs.Add(fireball);
				}

				PositionFireballs();
            }
			else if (m_count < mFireballs.Count)
			{
				while (m_count < mFireballs.Count)
				{
					Entity fireball = mFireballs[mFireballs.Count - 1];
					Game.Instance.Simulation.DestroyEntity(fireball);
					mFireballs.RemoveAt(mFireballs.Count - 1);
				}

				PositionFireballs();
			}
		}

		private void DespawnFireballs()
        {
			foreach (Entity fireball in mFireballs)
            {
				Game.Instance.Simulation.DestroyEntity(fireball);
			}

			mFireballs.Clear();
        }

		private void PositionFireballs()
        {
			for (int i = 0; i < mFireballs.Count; ++i)
            {
				// 360 / Count is integer division, so 7 fireballs step 51 degrees apart and leave
				// a last gap of 54. Each fireball sits m_radius out on the local XZ plane, one
				// unit up.
				float angle = (float)(i * (360 / mFireballs.Count)) * Mathf.Deg2Rad;
				mFireballs[i].transform.localPosition = new Vector3(Mathf.Cos(angle) * m_radius, 1.0f, Mathf.Sin(angle) * m_radius);
            }
        }
	}
}
