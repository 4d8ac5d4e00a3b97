// Stand-in for the SteamManager helper behaviour shipped with Steamworks.NET: SteamAPI.Init fails here (Steam is not running), so Initialized stays false; it says so once.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	private static SteamManager sInstance;
	private static bool sLogged;

	private bool mInitialized;

	/// <summary>
	/// True once a live SteamManager has started Steam; never here.
	/// </summary>
	public static bool Initialized
	{
		get { return sInstance != null && sInstance.mInitialized; }
	}

	private void Awake()
	{
		if (sInstance != null)
		{
			Destroy(gameObject);
			return;
		}
		sInstance = this;

		mInitialized = SteamAPI.Init();
		if (!mInitialized && !sLogged)
		{
			sLogged = true;
			Debug.LogWarning("SteamManager: SteamAPI.Init() failed; Steam is not running, so Steam features stay off.");
		}
	}

	private void Update()
	{
		if (mInitialized)
		{
			SteamAPI.RunCallbacks();
		}
	}

	private void OnDestroy()
	{
		if (sInstance != this)
		{
			return;
		}
		sInstance = null;
		if (mInitialized)
		{
			SteamAPI.Shutdown();
		}
	}
}
