// Stand-in for Steamworks.NET's small value types: AppId_t, CGameID, EResult and the UserStatsReceived_t callback data.
namespace Steamworks
{
	public struct AppId_t
	{
		public static readonly AppId_t Invalid = new AppId_t(0u);

		public uint m_AppId;

		public AppId_t(uint value)
		{
			m_AppId = value;
		}
	}

	public struct CGameID
	{
		public ulong m_GameID;

		public CGameID(AppId_t nAppID)
		{
			m_GameID = nAppID.m_AppId;
		}
	}

	public enum EResult
	{
		k_EResultOK = 1
	}

	public struct UserStatsReceived_t
	{
		public EResult m_eResult;
	}
}
