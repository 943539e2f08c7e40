// Stand-in for the Steam client API (Steamworks.NET names), only what SteamStatsAndAchievements calls.
// The signed-in user's id comes from the STEAM_USER_ID environment variable (a fixed local id when unset);
// the user's stats live in memory: SetStat changes them, StoreStats sends them to "Steam", where GetStat reads them.
using System;
using System.Collections.Generic;

namespace Steamworks
{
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

	public static class SteamAPI
	{
		private const ulong LocalSteamId = 76561197960265728;
		internal static CSteamID user;

		public static bool Init()
		{
			string id = Environment.GetEnvironmentVariable("STEAM_USER_ID");
			user = new CSteamID(string.IsNullOrEmpty(id) ? LocalSteamId : ulong.Parse(id));
			return true;
		}
	}

	public static class SteamUser
	{
		public static CSteamID GetSteamID()
		{
			return SteamAPI.user;
		}
	}

	public static class SteamUserStats
	{
		private static Dictionary<string, int> current = new Dictionary<string, int>();
		private static Dictionary<string, int> stored = new Dictionary<string, int>();

		public static bool SetStat(string pchName, int nData)
		{
			current[pchName] = nData;
			return true;
		}

		public static bool StoreStats()
		{
			stored = new Dictionary<string, int>(current);
			return true;
		}

		public static bool GetStat(string pchName, out int pData)
		{
			return stored.TryGetValue(pchName, out pData);
		}

		// Not Steam's: the stats "Steam" holds, in the order they came, for the host to show.
		public static IEnumerable<KeyValuePair<string, int>> Held
		{
			get { return stored; }
		}

		public static bool ResetAllStats(bool bAchievementsToo)
		{
			current.Clear();
			stored.Clear();
			return true;
		}
	}
}
