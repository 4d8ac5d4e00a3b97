/*
 * Counts a delay down each tick and, once it is zero or below, destroys the Entity. When waiting
 * for emitters, it stops every child ParticleSystem and destroys only once none are still alive,
 * checking again on later ticks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Defines how this Entity will be cleaned up
	/// </summary>
	public class AutoDestroyExt: Extension
	{
		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private bool m_waitForEmitters = true;

		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private float m_delay;

		private List<ParticleSystem> mEmitters;

		public override void Initialize()
		{
			mEmitters = gameObject.GetComponentsInChildren<ParticleSystem>().ToList();
		}

		public override void Process()
		{
			// The delay keeps falling below zero after it expires; only its sign matters below.
			m_delay -= Time.deltaTime;
			if ( m_delay <= 0.0f )
			{
				if ( m_waitForEmitters )
				{
					foreach ( ParticleSystem em in mEmitters )
					{
						em.Stop();
					}

					int numEmittersAlive = 0;
					foreach ( ParticleSystem em in mEmitters )
					{
						numEmittersAlive += em.IsAlive( true ) ? 1 : 0;
					}

					if ( numEmittersAlive == 0 )
					{
						Game.Instance.Simulation.DestroyEntity( Entity );
					}
				}
				else
				{
					Game.Instance.Simulation.DestroyEntity( Entity );
				}
			}
		}
	}
}
