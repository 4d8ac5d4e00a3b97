/*
 * Creates the chosen decorator on the target entity through the DecoratorManager. It fails when
 * either the shared variable or its entity is null.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor {
	[TaskCategory("Landetor")]
	public class SpawnDecorator : Action {
		[RequiredField]
		[SerializeField]
		SharedEntity
		    m_target;

		[RequiredField]
		[SerializeField]
		Decorator
		    m_object;

		public override TaskStatus OnUpdate() {
			if ( m_target != null ) {
				if ( m_target.Value != null ) {
					Game.Instance.DecoratorManager.CreateDecorator(m_target.Value, m_object);
					return TaskStatus.Success;
				}
			}

			return TaskStatus.Failure;
		}
	}
}
