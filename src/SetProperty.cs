/*
 * Action that applies the serialized PropertySetter to the target entity and succeeds or fails
 * with the setter's result. The setter is initialized once in OnAwake, before any update uses it.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class SetProperty : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;

		[SerializeField]
		private PropertySetter m_setter;
		public PropertySetter Setter
		{
			get { return m_setter; }
		}
		
		public override void OnAwake()
		{
			m_setter.Initialize();
		}
		
		public override TaskStatus OnUpdate()
		{
			bool setResult = m_setter.Set(m_target.Value);
			if(!setResult)
			{
				return TaskStatus.Failure;
			}
			
			return TaskStatus.Success;
		}
	}
}
