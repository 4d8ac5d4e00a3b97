using UnityEngine;
using FMOD.Studio;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using AOT;

namespace Landetor
{
public class AudioManager : MonoBehaviour
{
    [Range(0f, 1f)] [SerializeField] float m_volume;
    [Range(0f, 1f)] [SerializeField] float m_musicVolume;
    [Range(0f, 1f)] [SerializeField] float m_sfxVolume;

    [Header("Music")]
    [Range(0f, 1f)] [SerializeField] float m_crossfadeDuration = 1f;
    [SerializeField] List<MusicTrack> m_tracks;

    List<Entity> mListeners;
    int mActiveTrackIndex = -1;
    EventInstance mPressPauseInstance;
    EventInstance mGameOverInstance;

    public AudioMapData AudioMap {get; set;}
    public float Volume {get {return m_volume;} set {m_volume = value; SetVolume("bus:/", m_volume);}}
    public float MusicVolume {get {return m_musicVolume;} set{m_musicVolume = value; SetVolume("bus:/music_bus", m_musicVolume);}}
    public float SfxVolume {get {return m_sfxVolume;} set{m_sfxVolume = value; SetVolume("bus:/sfx_bus", m_sfxVolume);}}

    public void Initialize()
    {
        mListeners = new List<Entity>();

        foreach (MusicTrack track in m_tracks)
        {
            track.Initialize();
        }

        mPressPauseInstance = FMODUnity.RuntimeManager.CreateInstance("snapshot:/Press_Pause");
        mGameOverInstance = FMODUnity.RuntimeManager.CreateInstance("snapshot:/Game_Over");
    }

    public void Shutdown()
    {
        foreach (MusicTrack track in m_tracks)
        {
            track.Shutdown();
        }
    }

    void Update()
    {
        for (int i=0; i<m_tracks.Count; i++)
        {
            MusicTrack track = m_tracks[i];
            track.Volume += Time.deltaTime / m_crossfadeDuration * (i == mActiveTrackIndex).Magnitude();
        }
    }

    public string MapAudio(string name)
    {
        if (AudioMap != null)
        {
            return AudioMap.Map(name);
        }

        return name;
    }

    public void Reset()
    {
        for (int i=0; i<m_tracks.Count; i++)
        {
            if (i != mActiveTrackIndex)
            {
                m_tracks[i].Restart();
            }
        }

        mGameOverInstance.stop(STOP_MODE.ALLOWFADEOUT);
    }

    public void Pause()
    {
        mPressPauseInstance.start();
    }

    public void Unpause()
    {
        mPressPauseInstance.stop(STOP_MODE.ALLOWFADEOUT);
    }

    public void GameOver()
    {
        mGameOverInstance.start();
    }

    public void RegisterForMarkerEvents(Entity entity)
    {
        mListeners.Add(entity);
    }

    public void UnregisterForMarkerEvents(Entity entity)
    {
        mListeners.Remove(entity);
    }

    public void PlayMusic(string path)
    {
        mActiveTrackIndex = m_tracks.FindIndex(element => element.eventName == path);
    }

    public void MuteAll(bool mute)
    {
        FMOD.RESULT result = FMODUnity.RuntimeManager.StudioSystem.getBus("bus:/", out Bus bus);
        if (result == FMOD.RESULT.OK)
        {
            bus.setMute(mute);
        }
    }

    public void SetMusicParameter(string path, string name, float value)
    {
        foreach (MusicTrack track in m_tracks)
        {
            if (track.eventName == path)
            {
                track.SetParameter(name, value);
                break;
            }
        }
    }

    void SetVolume(string busname, float volume)
    {
        FMOD.RESULT result = FMODUnity.RuntimeManager.StudioSystem.getBus(busname, out Bus bus);
        if (result == FMOD.RESULT.OK)
        {
            bus.setVolume(volume);
        }
    }

    [Serializable]
    public class MusicTrack
    {
        EventInstance mEvent;
        [FMODUnity.EventRef] public string eventName;
        public bool reset;

        public float Volume
        {
            get 
            {
                if (mEvent.getVolume(out float volume, out float finalVolume) == FMOD.RESULT.OK)
                {
                    return volume;
                }
                return 0f;
            }
            
            set
            {
                float newValue = Mathf.Clamp01(value);

                if (reset)
                {
                    if (Volume == 0f && newValue > 0f)
                    {
                        Restart();
                    }
                    else if (Volume > 0f && newValue == 0f)
                    {
                        Stop();
                    }
                }
                else
                {
                    mEvent.setPaused(newValue == 0f);
                }

                mEvent.setVolume(newValue);
            }
        }
        
        public void Initialize()
        {
            mEvent = FMODUnity.RuntimeManager.CreateInstance(eventName);
            #if !UNITY_WEBGL
            mEvent.setCallback(Game.Instance.AudioManager.Callback, EVENT_CALLBACK_TYPE.TIMELINE_MARKER);
            #endif

            mEvent.start();

            Volume = 0f;
        }

        public void Shutdown()
        {
            Stop();
        }
        
        public void Restart()
        {
            Stop();
            mEvent.start();
        }
        
        public void Stop()
        {
            mEvent.stop(STOP_MODE.IMMEDIATE);
        }

        public void SetParameter(string name, float value)
        {
            mEvent.setParameterValue(name, value);
        }
    }

    [Serializable]
    public class AudioParameter
    {
        public string key;
        [Range(0f, 1f)] public float value;

        public AudioParameter(string key, float value)
        {
            this.key = key;
            this.value = value;
        }
    }

    #if UNITY_WEBGL
    #else
    [MonoPInvokeCallback(typeof(FMOD.Studio.EVENT_CALLBACK))]
    FMOD.RESULT Callback(EVENT_CALLBACK_TYPE type, IntPtr instancePtr, IntPtr parameterPtr)
    {
        if (type == EVENT_CALLBACK_TYPE.TIMELINE_MARKER)
        {
            var parameter = (TIMELINE_MARKER_PROPERTIES)Marshal.PtrToStructure(parameterPtr, typeof(TIMELINE_MARKER_PROPERTIES));

            foreach (Entity entity in mListeners)
            {
                entity.FireEvent(new EntityEvent.AudioMarker(Vector3.zero, Convert.ToString(parameter.name)));
            }
        }
        
        return FMOD.RESULT.OK;
    }
    #endif
}
}
