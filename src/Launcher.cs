using System;
using System.IO;
using System.Security.Cryptography;
using System.Collections;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.SceneManagement;
using FMODUnity;
using FMOD.Studio;

namespace Landetor
{
	public class Launcher : MonoBehaviour
	{
        [SerializeField]
        VideoPlayer m_video1;
        [SerializeField, EventRef]
        string m_audio1;
        [SerializeField]
        VideoPlayer m_video2;
        [SerializeField, EventRef]
        string m_audio2;

        [SerializeField]
        GameObject m_loadingIndicator;
        [SerializeField]
        GameObject m_loadingText;

        void Start()
        {
            StartCoroutine(LoadGameCoroutine());
            m_loadingIndicator.SetActive(false);
            m_loadingText.SetActive(false);
        }
        
        IEnumerator LoadGameCoroutine()
        {
#if !NO_SANDBOX
            Application.backgroundLoadingPriority = ThreadPriority.Low;
#endif

            var volume = 1f;
            var configPath = Path.Combine(Application.persistentDataPath, "Config.json");
            if (File.Exists(configPath))
            {
                try
                {
                    using (TextReader reader = File.OpenText(configPath))
                    {
                        var data = JsonUtility.FromJson<GameData.ConfigData>(reader.ReadToEnd()) ?? new GameData.ConfigData();
                        volume = Mathf.Min(data.volume, Mathf.Min(data.musicVolume, data.sfxVolume));
                    }
                    
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }

            try
            {
                using (var md5 = MD5.Create())
                {
                    using (var stream = File.OpenRead($"{Application.dataPath}/Plugins/steam_api64.dll"))
                    {
                        var hash = md5.ComputeHash(stream);
                        var md5Hash = BitConverter.ToString(hash).Replace("-", String.Empty).ToUpperInvariant();
                        if (md5Hash != "2BCA4E2C047EC969CB3CFF277E7FC184")
                        {
                            Game.sSketchy = true;
                        }
                    }
                }
            }
            catch (Exception) { }
            
            float startLoadTime = Time.realtimeSinceStartup;
            var loadOperation = SceneManager.LoadSceneAsync("Startup", LoadSceneMode.Additive);
            loadOperation.allowSceneActivation = false;
            while (!loadOperation.isDone)
            {
                if (loadOperation.progress >= 0.9f && !loadOperation.allowSceneActivation)
                {
                    m_video1.Play();

                    while (!m_video1.isPrepared)
                    {
                        yield return null;
                    }

                    var audio1Instance = RuntimeManager.CreateInstance(m_audio1);
                    audio1Instance.setVolume(volume);
                    audio1Instance.start();

                    while (m_video1.isPlaying)
                    {
                        if (Input.anyKey)
                        {
                            audio1Instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                            break;
                        }
                        yield return null;
                    }

                    m_video1.Stop();

                    yield return new WaitForSeconds(1f);

                    m_video2.Play();

                    while (!m_video2.isPrepared)
                    {
                        yield return null;
                    }

                    var audio2Instance = RuntimeManager.CreateInstance(m_audio2);
                    audio2Instance.setVolume(volume);
                    audio2Instance.start();

                    while (m_video2.isPlaying)
                    {
                        if (Input.anyKey)
                        {
                            audio2Instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                            break;
                        }
                        yield return null;
                    }

                    m_video2.Stop();

                    yield return new WaitForSeconds(1f);

                    m_loadingIndicator.gameObject.SetActive(true);
                    loadOperation.allowSceneActivation = true;
                }

                yield return null;
            }

            while (Game.Instance.LoadStatus != Game.LoadStatusType.Complete)
            {
                m_loadingText.SetActive(Game.Instance.LoadStatus == Game.LoadStatusType.Safe);
                yield return null;
            }
            
            Debug.LogFormat("Startup took {0} seconds", Time.realtimeSinceStartup);
            yield return new WaitForSeconds(0.25f);
            this.gameObject.SetActive(false);
        }
    }
}
