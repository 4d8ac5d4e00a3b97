/*
 * Turns the simulation camera's grayscale on or off according to m_enabled and always succeeds.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Grayscale : BehaviorDesigner.Runtime.Tasks.Action
	{
		[SerializeField] private BehaviorDesigner.Runtime.SharedBool m_enabled;
		public override TaskStatus OnUpdate()
		{
			Game.Instance.Simulation.CameraController.EnableGrayscale(m_enabled.Value);
			
			return TaskStatus.Success;
		}
	}
}
