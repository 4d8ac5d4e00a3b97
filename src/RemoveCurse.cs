/*
 * Behavior tree action that removes one randomly chosen curse status effect from the target and
 * outputs the entity dropped by the removal. It fails when there is no HealthExt, no curse, or the
 * removal is refused.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskDescription("Removes a random Curse from the target.  Returns Failure if the target doesn't have any Curses.")]
	[TaskCategory("Landetor")]
	public class RemoveCurse : BehaviorDesigner.Runtime.Tasks.Action
	{
		[RequiredField]
		[SerializeField] private SharedEntity m_target;
		[SharedRequired]
		[SerializeField] private SharedEntity m_droppedOutput;

		/// <summary>
		/// Reused scratch list, emptied before every scan.
		/// </summary>
		private List<Entity> sCurses = new List<Entity>();

		public override TaskStatus OnUpdate()
		{
			var health = m_target.Value.GetExtension<HealthExt>();
			if(health != null)
			{
				sCurses.Clear();
				foreach(var status in health.StatusEffects)
				{
					var data = status.Entity.Data as ItemData;
					// Any status effect whose item data has the Curse bit set in its Hint flags
					// qualifies, even if other bits are set too.
					if(data != null && (data.Hint & ItemData.ItemHint.Curse) != 0)
					{
						sCurses.Add(status.Entity);
					}
				}

				if(sCurses.Count > 0)
				{
					Entity dropped;
					// Only a successful removal writes m_droppedOutput; otherwise the output is
					// left as it was.
					if(health.RemoveStatusEffect(sCurses[Rand.Range(0, sCurses.Count)], true, true, out dropped))
					{
						m_droppedOutput.SetValue(dropped);
						return TaskStatus.Success;
					}
				}
			}

			return TaskStatus.Failure;
		}
	}
}
