/*
 * Keeps achievement stats in the player_info part of the save and passes each value to the
 * SteamStatsAndAchievements component on the same game object. Start does nothing; StartLocal must
 * be called to get the save, and only in the menu or level scene does it push all six stored
 * values unchanged. OnStateAchievementsChange then updates one stat per event: counters rise by
 * one, first-time flags become 1, and the three-star count takes the value passed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ModelSteam : MonoBehaviour
{
	private LevelXmlParser levelData;

	/// <summary>
	/// Counters and 0/1 flags mirrored from the save; each change method re-reads its value before
	/// changing it.
	/// </summary>
	private int m_nWinLevels;
	private int m_nFoundKey;
	private int m_isFirstScattered;
	private int m_isFirstJumpSwamp;
	private int m_isFirstDiedLava;
	private int m_nWinLevels3Stars;

	void Start()
	{
	}

	/// <summary>
	/// levelData is set only here, so no other method works before this call.
	/// </summary>
	public void StartLocal()
	{
		levelData = GameObject.Find("obj_global").GetComponent<LevelXmlParser>();

		if (SceneManager.GetActiveScene().name == "menu" || SceneManager.GetActiveScene().name == "level")
		{
			Init();
		}
	}

	/// <summary>
	/// Each call without an argument reads the saved value, writes it back as is and reports it, so
	/// a missing value is stored as 0.
	/// </summary>
	private void Init()
	{
		WinLevelsChange();
		FoundKeyChange();
		FirstScatteredChange();
		FirstJumpSwampChange();
		FirstDiedLavaChange();
		WinLevels3StarsChange();
	}

	/// <summary>
	/// value is only used for m_nWinLevels3Stars; unknown keys do nothing.
	/// </summary>
	public void OnStateAchievementsChange(string key, int value = 0)
	{
		switch (key)
		{
			case "m_nWinLevels":
				WinLevelsChange(true);
				break;

			case "m_nFoundKey":
				FoundKeyChange(true);
				break;

			case "m_isFirstScattered":
				FirstScatteredChange(true);
				break;

			case "m_isFirstJumpSwamp":
				FirstJumpSwampChange(true);
				break;

			case "m_isFirstDiedLava":
				FirstDiedLavaChange(true);
				break;

			case "m_nWinLevels3Stars":
				WinLevels3StarsChange(value);
				break;
		}
	}

	/// <summary>
	/// Reads the count, treating an empty entry as 0, adds one when isIncrement is set, saves it
	/// and reports it.
	/// </summary>
	private void WinLevelsChange(bool isIncrement = false)
	{
		string str_level_count = levelData.GetValueFromSave("player_info", "m_nWinLevels");
		if (str_level_count != string.Empty)
		{
			m_nWinLevels = int.Parse(str_level_count);
		}
		else
		{
			m_nWinLevels = 0;
		}

		if (isIncrement) m_nWinLevels++;
		levelData.UpdateValueSave("player_info", "m_nWinLevels", m_nWinLevels.ToString());
		GetComponent<SteamStatsAndAchievements>().OnStateAchievementsChange("m_nWinLevels", m_nWinLevels);
	}

	private void FoundKeyChange(bool isIncrement = false)
	{
		string str_level_count = levelData.GetValueFromSave("player_info", "m_nFoundKey");
		if (str_level_count != string.Empty)
		{
			m_nFoundKey = int.Parse(str_level_count);
		}
		else
		{
			m_nFoundKey = 0;
		}

		if (isIncrement) m_nFoundKey++;
		levelData.UpdateValueSave("player_info", "m_nFoundKey", m_nFoundKey.ToString());
		GetComponent<SteamStatsAndAchievements>().OnStateAchievementsChange("m_nFoundKey", m_nFoundKey);
	}

	/// <summary>
	/// With isCheckFirst the flag is set to 1, so repeated events keep it at 1.
	/// </summary>
	private void FirstScatteredChange(bool isCheckFirst = false)
	{
		string str_level_count = levelData.GetValueFromSave("player_info", "m_isFirstScattered");
		if (str_level_count != string.Empty)
		{
			m_isFirstScattered = int.Parse(str_level_count);
		}
		else
		{
			m_isFirstScattered = 0;
		}

		if (isCheckFirst) m_isFirstScattered = 1;
		levelData.UpdateValueSave("player_info", "m_isFirstScattered", m_isFirstScattered.ToString());
		GetComponent<SteamStatsAndAchievements>().OnStateAchievementsChange("m_isFirstScattered", m_isFirstScattered);
	}

	private void FirstJumpSwampChange(bool isCheckFirst = false)
	{
		string str_level_count = levelData.GetValueFromSave("player_info", "m_isFirstJumpSwamp");
		if (str_level_count != string.Empty)
		{
			m_isFirstJumpSwamp = int.Parse(str_level_count);
		}
		else
		{
			m_isFirstJumpSwamp = 0;
		}

		if (isCheckFirst) m_isFirstJumpSwamp = 1;
		levelData.UpdateValueSave("player_info", "m_isFirstJumpSwamp", m_isFirstJumpSwamp.ToString());
		GetComponent<SteamStatsAndAchievements>().OnStateAchievementsChange("m_isFirstJumpSwamp", m_isFirstJumpSwamp);
	}

	private void FirstDiedLavaChange(bool isCheckFirst = false)
	{
		string str_level_count = levelData.GetValueFromSave("player_info", "m_isFirstDiedLava");
		if (str_level_count != string.Empty)
		{
			m_isFirstDiedLava = int.Parse(str_level_count);
		}
		else
		{
			m_isFirstDiedLava = 0;
		}

		if (isCheckFirst) m_isFirstDiedLava = 1;
		levelData.UpdateValueSave("player_info", "m_isFirstDiedLava", m_isFirstDiedLava.ToString());
		GetComponent<SteamStatsAndAchievements>().OnStateAchievementsChange("m_isFirstDiedLava", m_isFirstDiedLava);
	}

	/// <summary>
	/// A positive value replaces the stored count instead of adding to it: value 7 stores 7
	/// whatever was there; 0 keeps the stored count.
	/// </summary>
	private void WinLevels3StarsChange(int value = 0)
	{
		string str_level_count = levelData.GetValueFromSave("player_info", "m_nWinLevels3Stars");
		if (str_level_count != string.Empty)
		{
			m_nWinLevels3Stars = int.Parse(str_level_count);
		}
		else
		{
			m_nWinLevels3Stars = 0;
		}

		if (value > 0) m_nWinLevels3Stars = value;
		levelData.UpdateValueSave("player_info", "m_nWinLevels3Stars", m_nWinLevels3Stars.ToString());
		GetComponent<SteamStatsAndAchievements>().OnStateAchievementsChange("m_nWinLevels3Stars", m_nWinLevels3Stars);
	}

	/// <summary>
	/// Needs SteamStatsAndAchievements on this game object.
	/// </summary>
	public string GetSteamId()
	{
		return GetComponent<SteamStatsAndAchievements>().GetSteamId();
	}
}
