/*
 * Walks a spawned mover entity back and forth along a linked chain of path nodes. Initialize
 * spawns the mover at the start node, Setup resets the current node and starting direction,
 * Process steps to a neighbouring node whenever the mover has arrived, and Destroy removes the
 * mover.
 */
namespace Landetor
{
	using UnityEngine;

	public class PathExt : Extension
	{
		public enum PathDirection
		{
			Forward,
			Reverse,
			Random
		}

		[Restorable]
		[SerializeField]
		private PathNode m_start = null;

		[Restorable]
		[SerializeField]
		private Entity m_traverserPrefab = null;

		[Restorable]
		[SerializeField]
		private PathDirection m_direction = PathDirection.Forward;

		private bool mForward = false;
		private PathNode mCurrent = null;
		private MoverExt mTraverser = null;

		public override void Initialize()
		{
			if (m_traverserPrefab != null)
			{
				mTraverser = Game.Instance.Simulation.SpawnEntity<MoverExt>(m_traverserPrefab, m_start.transform.position, Quaternion.identity, -1, this.Owner, this.transform.parent);
			}
		}

		public override void Setup()
		{
			mCurrent = m_start;
			switch (m_direction)
			{
				case PathDirection.Forward:
					mForward = false;
					break;
				case PathDirection.Reverse:
					mForward = true;
					break;
				case PathDirection.Random:
					mForward = Rand.Chance(0.5f);
					break;
			}
		}
		
		public override void Process()
		{
			if (mTraverser != null && mCurrent != null)
			{
				// No move target means the mover has arrived, so a new node is chosen; at either
				// end of the chain travel flips toward the other end.
				if (!mTraverser.MoveTarget.HasValue)
				{
					if (mCurrent.next == null)
					{
						mForward = false;
					}
					else if (mCurrent.previous == null)
					{
						mForward = true;
					}

					mCurrent = mForward ? mCurrent.next : mCurrent.previous;
				}

				// This is re-sent every frame, so the mover keeps heading for the current node.
				mTraverser.MoveTarget = mCurrent.transform.position;
			}
		}

		public override void Destroy()
		{
			if (mTraverser != null)
			{
				Game.Instance.Simulation.DestroyEntity(mTraverser.Entity);
			}
		}
	}
}
