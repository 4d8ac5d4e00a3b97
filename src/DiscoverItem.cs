/*
 * Marks the data object in m_data as discovered in the global GameData and always succeeds,
 * whatever value it holds.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class DiscoverItem : BehaviorDesigner.Runtime.Tasks.Action
	{ 
		[SerializeField] private SharedDataObject m_data;
		
		public override TaskStatus OnUpdate()
		{
			GameData.Instance.Discover(m_data.Value);

			return TaskStatus.Success;
		}
	}
}
