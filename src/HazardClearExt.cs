/*
 * Each tick, clears hazards of one type in the current room around the Entity, using m_radius when
 * it is positive and m_size otherwise; nothing happens without a current room.
 */
using UnityEngine;

namespace Landetor
{
	public class HazardClearExt: Extension
	{
		[UnityEngine.SerializeField]
		private HazardExt.HazardType m_type;

		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private float m_radius;

		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private Vector3 m_size;

		public override void Process()
		{
			if ( Game.Instance.Simulation.Zone.CurrentRoom == null )
			{
				return;
			}
			foreach ( HazardExt hazard in Game.Instance.Simulation.Zone.CurrentRoom.Hazards )
			{
				if ( hazard.Type == m_type )
				{
					if ( m_radius > 0.0f )
					{
						hazard.Clear( Entity.Position, m_radius );
					}
					else
					{
						hazard.Clear( Entity.Position, m_size );
					}
				}
			}
		}
	}
}
