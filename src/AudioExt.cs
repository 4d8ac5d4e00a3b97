/*
 * Plays FMOD events in response to entity events. Initialize registers OnEvent for each configured
 * event type, and OnEvent runs every matching entry unless this extension or the entity is
 * disabled. One-shots are fire-and-forget at the object's position, while Play keeps one instance
 * per name so Stop, StopAll, PauseAll and ResumeAll can reach it. Names go through the audio
 * manager's MapAudio first, so dictionary keys are mapped names.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using FMOD;
using FMOD.Studio;
using FMODUnity;
using FullSerializer;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Landetor
{
	public class AudioExt : Extension
	{
		public enum AudioEventOperation
		{
			PlayOnce,
			Play,
			Stop
		}

		[Serializable]
		public class AudioEvent
		{
			public EntityEvent.EventType type;
			public AudioEventOperation operation;

			[EventRef]
			public string name;
		}

		[Restorable]
		bool mDisabled;

		[SerializeField]
		List<AudioEvent> m_audioEvents;

		[Restorable]
		[SerializeField]
		bool m_markerListener;

		//--------------------------------------------------------------------

		Dictionary<string, EventInstance> mEventInstances;

		//--------------------------------------------------------------------

		[BehaviorProperty]
		public bool Disabled
		{
			get { return mDisabled; }
			set { mDisabled = value; }
		}

		//--------------------------------------------------------------------

		void OnDisable()
		{
			PauseAll();
		}

		void OnEnable()
		{
			ResumeAll();
		}

		public override void Initialize()
		{
			mEventInstances = new Dictionary<string, EventInstance>();

			foreach (var audioEvent in m_audioEvents)
			{
				Entity.RegisterEvent(audioEvent.type, OnEvent);
			}
		}

		public override void Setup()
		{
			if (m_markerListener)
			{
				Game.Instance.AudioManager.RegisterForMarkerEvents(Entity);
			}
		}

		public override void Shutdown()
		{
			StopAll();
			// Unregisters even when m_markerListener was false.
			Game.Instance.AudioManager.UnregisterForMarkerEvents(Entity);
		}

		//--------------------------------------------------------------------

		public void PlayOneShot(string name)
		{
			try
			{
				name = Game.Instance.AudioManager.MapAudio(name);

				RuntimeManager.PlayOneShot(name, transform.position);
			}
			catch (EventNotFoundException e)
			{
				Debug.LogWarning(e.Message, gameObject);
			}
		}

		public void Play(string name)
		{
			name = Game.Instance.AudioManager.MapAudio(name);

			// Check for existing instance
			EventInstance eventInstance;
			// Playing a name again replaces its instance, stopping the old one immediately and
			// releasing it.
			if (mEventInstances.TryGetValue(name, out eventInstance))
			{
				eventInstance.stop(STOP_MODE.IMMEDIATE);
				eventInstance.release();
				mEventInstances.Remove(name);
			}

			try
			{
				eventInstance = RuntimeManager.CreateInstance(name);
				mEventInstances.Add(name, eventInstance);

				// On an inactive object the instance is stored but not started; ResumeAll starts
				// it from OnEnable because its state reads as stopped.
				if (gameObject.activeInHierarchy)
				{
					eventInstance.start();
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning(e.Message);
			}
		}

		public void Stop(string name)
		{
			name = Game.Instance.AudioManager.MapAudio(name);

			EventInstance eventInstance;
			if (mEventInstances.TryGetValue(name, out eventInstance))
			{
				try
				{
					// Fades out instead of cutting off.
					eventInstance.stop(STOP_MODE.ALLOWFADEOUT);
					eventInstance.release();
				}
				catch (Exception e)
				{
					Debug.LogWarning(e.Message);
				}
			}
		}

		public void StopAll()
		{
			if (mEventInstances != null)
			{
				foreach (var pair in mEventInstances)
				{
					pair.Value.stop(STOP_MODE.IMMEDIATE);
					pair.Value.release();
				}

				mEventInstances.Clear();
			}
		}

		public void PauseAll()
		{
			if (mEventInstances != null)
			{
				foreach (var pair in mEventInstances)
				{
					pair.Value.setPaused(true);
				}
			}
		}

		public void ResumeAll()
		{
			if (mEventInstances != null)
			{
				foreach (var pair in mEventInstances)
				{
					PLAYBACK_STATE state;
					RESULT result = pair.Value.getPlaybackState(out state);

					if (result == RESULT.OK)
					{
						// Restarts any held instance that is stopped or stopping, including ones
						// that finished on their own.
						if (state == PLAYBACK_STATE.STOPPED || state == PLAYBACK_STATE.STOPPING)
						{
							pair.Value.start();
						}
					}

					pair.Value.setPaused(false);
				}
			}
		}

		void OnEvent(Entity target, EntityEvent entityEvent)
		{
			if (!mDisabled && !Entity.IsDisabled)
			{
				foreach (var audioEvent in m_audioEvents)
				{
					// Every entry matching the type runs in list order, so one entity event can
					// play, stop or replace several sounds.
					if (audioEvent.type == entityEvent.Type)
					{
						if (audioEvent.operation == AudioEventOperation.PlayOnce)
						{
							PlayOneShot(audioEvent.name);
						}
						else if (audioEvent.operation == AudioEventOperation.Play)
						{
							Play(audioEvent.name);
						}
						else if (audioEvent.operation == AudioEventOperation.Stop)
						{
							Stop(audioEvent.name);
						}
					}
				}
			}
		}

	}
}
