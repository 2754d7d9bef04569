// Stand-in for Steamworks.NET: the ids, results and callback structs its callers use.
namespace Steamworks
{
	public struct AppId_t
	{
		public uint m_AppId;

		public AppId_t(uint value)
		{
			m_AppId = value;
		}
	}

	// A game id made from an app id (an app's game id is its app id).
	public struct CGameID
	{
		public ulong m_GameID;

		public CGameID(AppId_t nAppID)
		{
			m_GameID = nAppID.m_AppId;
		}

		public static explicit operator ulong(CGameID that) => that.m_GameID;
	}

	public enum EResult { k_EResultOK = 1 }

	public struct UserStatsReceived_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserAchievementStored_t
	{
		public ulong m_nGameID;
		public string m_rgchAchievementName;
		public uint m_nCurProgress;
		public uint m_nMaxProgress;
	}

	// Never delivered here: no overlay ever opens.
	public struct GameOverlayActivated_t
	{
		public byte m_bActive;
	}
}
