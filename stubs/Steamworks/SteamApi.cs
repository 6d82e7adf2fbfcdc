// Stand-in for the Steamworks.NET interfaces the game calls: the local user, the app, and the user's achievements.
namespace Steamworks
{
	public static class SteamUser
	{
		public static CSteamID GetSteamID()
		{
			return new CSteamID(SteamClient.LocalSteamId);
		}
	}

	public static class SteamUtils
	{
		public static AppId_t GetAppID()
		{
			return new AppId_t(SteamClient.LocalAppId);
		}
	}

	// Achievements can be read and set once the stats that RequestCurrentStats asks for have arrived.
	public static class SteamUserStats
	{
		public static bool RequestCurrentStats()
		{
			if (!SteamManager.Initialized)
			{
				return false;
			}
			SteamClient.RequestStats();
			return true;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = SteamClient.StatsReceived && SteamClient.IsAchieved(pchName);
			return SteamClient.StatsReceived;
		}

		public static bool SetAchievement(string pchName)
		{
			if (!SteamClient.StatsReceived)
			{
				return false;
			}
			SteamClient.SetAchieved(pchName);
			return true;
		}

		public static bool StoreStats()
		{
			return SteamClient.StatsReceived;
		}
	}
}
