/*
 * Action that stores an entity under a key in the target's ScratchPadExt. It succeeds when that
 * extension exists and fails otherwise.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	public class SetScratchEntity : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;

		[ScratchKey]
		[SerializeField]
		private SharedString m_key;

		[SerializeField]
		private SharedEntity m_value = null;

		public override TaskStatus OnUpdate()
		{
			ScratchPadExt scratchExt = m_target.Value.GetExtension<ScratchPadExt>();
			if(scratchExt != null)
			{
				scratchExt.SetScratchEntity(m_key.Value, m_value.Value);

				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
