/*
 * Action that plays, plays once or stops the named audio event on the target's AudioExt, with the
 * choice made by m_operation.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class PlayAudio : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;

		[EventRefKey]
		[RequiredField]
		[SerializeField]
		private string m_name = string.Empty;

		[SerializeField]
		private AudioExt.AudioEventOperation m_operation;

		/// <summary>
		/// Debug.Break only pauses the editor, so a null target also returns Failure
		/// instead of continuing.
		/// </summary>
		public override TaskStatus OnUpdate()
		{
			// Checks the shared variable itself as well as its Value, since either one can be
			// unset.
			if(m_target == null || m_target.Value == null)
			{
				Debug.Break();
				return TaskStatus.Failure;
			}

			AudioExt audioExt = m_target.Value.GetExtension<AudioExt>();
			if(audioExt != null)
			{
				switch(m_operation)
				{
					case AudioExt.AudioEventOperation.PlayOnce:
						audioExt.PlayOneShot(m_name);
						break;

					case AudioExt.AudioEventOperation.Play:
						audioExt.Play(m_name);
						break;

					case AudioExt.AudioEventOperation.Stop:
						audioExt.Stop(m_name);
						break;
				}

				// Any target with an AudioExt yields Success, even when m_operation matches none
				// of the three cases and no call is made.
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
