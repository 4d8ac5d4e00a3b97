/*
 * Shared base for the filter conditionals: Input holds either one entity or an entity list, and
 * Output receives the entities that pass the subclass's test.
 */
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
	[Serializable]
	public abstract class BaseFilter : BehaviorDesigner.Runtime.Tasks.Conditional
	{
		[RequiredField, UnityEngine.SerializeField]
		protected BehaviorDesigner.Runtime.SharedVariable m_input;

		[SharedRequired, UnityEngine.SerializeField]
		protected SharedEntityList m_output;
	}
}
