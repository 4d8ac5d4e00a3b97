/*
 * Gathers a bug report into a multipart form and uploads it when Submit starts the coroutine. The
 * coroutine fills form fields from serialized settings, the game version, the user name and the
 * optional typed comment, then requests a screenshot. It attaches the screenshot, the loaded save
 * file and every .txt and .log file in the persistent data folder through AddFile. After posting,
 * it shows a submitted label for two real-time seconds and closes itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace Landetor
{
	public class BugReportPopup : Popup
	{
		/// <summary>
		/// The {0} placeholder is filled with m_database, so the database name selects the host
		/// that receives the report.
		/// </summary>
		private const string kPostURL = "https://{0}.bugsplat.com/post/unity/";

		[SerializeField]
		private TMPro.TMP_InputField m_reportText;

		[SerializeField]
		private LocalizedText m_submitText;

		[SerializeField]
		private LocID m_submittingLocID;

		[SerializeField]
		private LocID m_submittedLocID;

		[SerializeField]
		private string m_database;

		[SerializeField]
		private string m_app;

		[SerializeField]
		private string m_key;

		[SerializeField]
		private string m_callstack;

		/// <summary>
		/// Holds every section of the request; CreateUnityPostRequest and AddFile both append to
		/// it.
		/// </summary>
		private List<IMultipartFormSection> mForm = new List<IMultipartFormSection>();

		public void Submit()
		{
			StartCoroutine(CreateUnityPostRequest());
		}

		private IEnumerator CreateUnityPostRequest()
		{
			// The popup's controls are disabled while the report is built and sent.
			CanvasGroup.interactable = false;
			m_submitText.LocID = m_submittingLocID;
			mForm.Add(new MultipartFormDataSection("database", m_database));
			mForm.Add(new MultipartFormDataSection("appName", m_app));
			mForm.Add(new MultipartFormDataSection("appVersion", Game.Instance.Version));
			mForm.Add(new MultipartFormDataSection("appKey", m_key));
			mForm.Add(new MultipartFormDataSection("callstack", m_callstack));
			mForm.Add(new MultipartFormDataSection("user", Game.Instance.UserName));
			if (!string.IsNullOrEmpty(m_reportText.text))
			{
				mForm.Add(new MultipartFormDataSection("usercomments", m_reportText.text));
			}
			Game.Instance.PopupManager.Hide();
			yield return new WaitForEndOfFrame();
			Game.Instance.PopupManager.Show();
			int fileCount = 1;
			string screenshot = Path.Combine(Application.persistentDataPath, "UnityScreenshot.png");
			try
			{
				// The old file is deleted first so the File.Exists polling below only succeeds
				// once the new capture has been written.
				File.Delete(screenshot);
				ScreenCapture.CaptureScreenshot(screenshot);
			}
			catch (Exception ex)
			{
				Debug.LogError(ex.Message);
				yield break;
			}
			// CaptureScreenshot writes the file later, so this waits up to 2 unscaled seconds for
			// it. If the file still doesn't exist, AddFile adds only its name.
			float timer = 2f;
			while (!File.Exists(screenshot) && timer > 0f)
			{
				timer -= Time.unscaledDeltaTime;
				yield return null;
			}
			// Indices run on from the screenshot's 1: the save file gets 2 when one is loaded,
			// then the .txt and .log files continue the count. For example, with no save and two
			// .txt files the texts become fileName2 and fileName3.
			AddFile(screenshot, fileCount++);
			if (GameData.Instance.IsSaveFileLoaded())
			{
				AddFile(GameData.Instance.ActiveSaveData.filename, fileCount++);
			}
			string[] files = Directory.GetFiles(Application.persistentDataPath, "*.txt");
			foreach (string path in files)
			{
				AddFile(path, fileCount++);
			}
			files = Directory.GetFiles(Application.persistentDataPath, "*.log");
			foreach (string path2 in files)
			{
				AddFile(path2, fileCount++);
			}
			string uRL = string.Format(kPostURL, m_database);
			using (UnityWebRequest webRequest = UnityWebRequest.Post(uRL, mForm))
			{
				webRequest.timeout = 15;
				yield return webRequest.SendWebRequest();
				if (!webRequest.isNetworkError)
				{
					Debug.Log("BugReport upload complete!");
				}
			}
			// The label switches to submitted and the popup closes after two seconds whatever the
			// request's outcome.
			m_submitText.LocID = m_submittedLocID;
			yield return new WaitForSecondsRealtime(2f);
			Close("");
		}

		private void AddFile(string path, int index)
		{
			// Each file adds a fileName{index} field with just its name. When the file exists and
			// can be read, it also adds an optFile{index} field with the whole contents as Base64
			// text.
			mForm.Add(new MultipartFormDataSection(string.Format("fileName{0}", index), Path.GetFileName(path)));
			try
			{
				if (File.Exists(path))
				{
					// FileShare.ReadWrite allows opening files that another writer still holds
					// open.
					using (FileStream input = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					{
						BinaryReader binaryReader = new BinaryReader(input);
						byte[] bytes = binaryReader.ReadBytes((int)input.Length);
						mForm.Add(new MultipartFormDataSection(string.Format("optFile{0}", index), Convert.ToBase64String(bytes)));
					}
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
