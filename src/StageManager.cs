/*
 * Works like RoomManager for stages: each stage scene is loaded additively once, its first root
 * object kept inactive under this manager as a template, and GetStage clones the template named by
 * a room's Stage under that room.
 */
namespace Landetor
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.SceneManagement;

	public class StageManager : MonoBehaviour
	{
        [SerializeField]
		private List<String> m_preload = new List<String>();

        private Dictionary<string, GameObject> mStageMap = new Dictionary<string, GameObject>();

		public IEnumerator InitializeAsync()
		{
			foreach (String url in m_preload)
			{
				yield return LoadStage(url);
			}
		}

		public GameObject GetStage(Room room)
		{
			GameObject stage = null;
			if (mStageMap.TryGetValue(room.Stage, out stage))
			{
				// Returns null when the stage was never loaded; the clone is named after the stage
				// and activated.
				stage = Instantiate(stage, Vector3.zero, Quaternion.identity, room.transform);
				stage.name = room.Stage;
				stage.SetActive(true);
			}
			return stage;
		}

		public IEnumerator LoadStage(string stageName)
		{
			if (mStageMap.ContainsKey(stageName) == false)
			{
				yield return SceneManager.LoadSceneAsync(stageName, LoadSceneMode.Additive);

				Scene stageScene = SceneManager.GetSceneByName(stageName);

				GameObject[] stageObjects = stageScene.GetRootGameObjects();
				// Unlike rooms, the first root object is stored whatever components it has.
				foreach (GameObject stageObject in stageObjects)
				{
					stageObject.SetActive(false);
					stageObject.transform.SetParent(transform, false);

					mStageMap.Add(stageName, stageObject);
					break;
				}
				
				SceneManager.UnloadSceneAsync(stageName);
			}
		}

		public void ClearStages()
		{
			transform.ClearChildren();
			mStageMap.Clear();
		}

		public void Shutdown()
		{

		}
	}
}
