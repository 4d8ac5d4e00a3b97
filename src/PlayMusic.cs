/*
 * Action that asks the AudioManager to play music and always succeeds. It uses the zone data's
 * MusicPath when m_zoneMusic is true, and the m_name event path otherwise.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using FMODUnity;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class PlayMusic : Action
	{
		[EventRef]
		[SerializeField]
		private string m_name;

		[SerializeField]
		private SharedBool m_zoneMusic;

		public override TaskStatus OnUpdate()
		{
			Game.Instance.AudioManager.PlayMusic(m_zoneMusic.Value ? Game.Instance.Simulation.Zone.Data.MusicPath : m_name);

			return TaskStatus.Success;
		}
	}
}
