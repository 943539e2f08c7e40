/*
 * Starts the Steam API when the component wakes and passes stat writes, stat resets and the user's
 * id to Steamworks.
 */
using UnityEngine;
using Steamworks;

public class SteamStatsAndAchievements : MonoBehaviour
{
	void Awake()
	{
		SteamAPI.Init();
	}

	public void OnStateAchievementsChange(string key, int value)
	{
		SteamUserStats.SetStat(key, value);
		SteamUserStats.StoreStats();
	}

	public string GetSteamId()
	{
		return SteamUser.GetSteamID().ToString();
	}

	public void ResetAllStats()
	{
		SteamUserStats.ResetAllStats(true);
	}
}
