// Stand-in for the Steamworks.NET value types that the game reads: ids, results and callback structs.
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

	public struct CSteamID
	{
		public ulong m_SteamID;

		public CSteamID(ulong id)
		{
			m_SteamID = id;
		}

		public override string ToString()
		{
			return m_SteamID.ToString();
		}
	}

	public struct CGameID
	{
		public ulong m_GameID;

		// An app's game id is its app id.
		public CGameID(AppId_t nAppID)
		{
			m_GameID = nAppID.m_AppId;
		}

		public static explicit operator ulong(CGameID id)
		{
			return id.m_GameID;
		}
	}

	public enum EResult
	{
		k_EResultOK = 1,
	}

	public struct UserStatsReceived_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct GameOverlayActivated_t
	{
		public byte m_bActive;
	}
}
