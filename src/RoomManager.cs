/*
 * Loads room scenes additively, keeps the first root object of each as an inactive template under
 * this manager keyed by scene name, and hands out clones of those templates placed under a zone.
 * Templates stay cached until ClearRooms.
 */
namespace Landetor
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using UnityEngine;
	using UnityEngine.SceneManagement;

    public class RoomManager : MonoBehaviour
	{
        [SerializeField]
		private List<String> m_preload = new List<String>();

        private Dictionary<string, Room> mRoomMap = new Dictionary<string, Room>();
        private static  List<String> sRoomScenes;

        public static List<string> RoomScenes
        {
            // Built once and cached in a static list: three fixed entries followed by the name of
            // every .unity file under Scenes/Rooms in the project's data folder, searched
            // recursively.
            get {
                if (sRoomScenes == null)
                {
                    sRoomScenes = new List<String>() { "<Small Room>", "<Large Room>", "------------------"};
                    string[] guids = Directory.GetFiles(Application.dataPath + "/Scenes/Rooms", "*.unity", SearchOption.AllDirectories);
                    foreach (string path in guids)
                    {
                        sRoomScenes.Add(Path.GetFileNameWithoutExtension(path));
                    }
                }
                return sRoomScenes;
            }
        }

		public IEnumerator InitializeAsync()
		{
			foreach (String url in m_preload)
			{
				yield return LoadRoom(url);
			}
		}

		public Room GetRoom(Zone zone, string roomName)
		{
			Room room = null;
			if (mRoomMap.TryGetValue(roomName, out room))
			{
				// Unknown names return null; the clone is parented to the zone and, unlike
				// GetStage, not activated here.
				room = Instantiate(room, Vector3.zero, Quaternion.identity, zone.transform) as Room;
				room.gameObject.name = roomName;
			}
			return room;
		}

		public IEnumerator LoadRoom(string roomName)
		{
			if (mRoomMap.ContainsKey(roomName) == false)
			{
				yield return SceneManager.LoadSceneAsync(roomName, LoadSceneMode.Additive);

				Scene roomScene = SceneManager.GetSceneByName(roomName);

				GameObject[] roomObjects = roomScene.GetRootGameObjects();
				// Only the first root object is considered; if it has no Room component nothing is
				// cached, so a later LoadRoom loads the scene again.
				foreach (GameObject roomObject in roomObjects)
				{
					roomObject.SetActive(false);
					roomObject.transform.SetParent(transform, false);

					Room room = roomObject.GetComponent<Room>();
					if (room != null)
					{
						mRoomMap.Add(roomName, room);
					}
					break;
				}

				SceneManager.UnloadSceneAsync(roomName);
			}
		}

		public void ClearRooms()
		{
			// This destroys every cached template and empties the map, so later loads read the
			// scenes again.
			transform.ClearChildren();
			mRoomMap.Clear();
		}

		public void Shutdown()
		{

		}
    }
}
