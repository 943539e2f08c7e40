/*
 * Runs five quest slots: quest definitions come from the quest_params logic data, while per-quest
 * progress and each slot's quest number, state and goal come from the save and are written back on
 * every change. Slots hold 1-based quest numbers into questList, and a slot's state moves new,
 * watched, completed, taked. Start calls LoadSave, which must run before any other call; game
 * events reach TryChangeProgress, and TakeReward stamps the time. On a LoadSave on a later
 * calendar day, each taken slot gets another quest of the same type and a fresh goal.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ModelQuest : MonoBehaviour
{
	/// <summary>
	/// Category names matched against the category field of each quest in the logic data.
	/// </summary>
	public const string categoryWinOneLevel = "win_one_level";
	public const string categoryCollectHands = "collect_hands";
	public const string categoryCollectFoots = "collect_foots";
	public const string categoryCollectBody = "collect_body";
	public const string categoryCollectShovel = "collect_shovel";
	public const string categoryCollectPick = "collect_pick";
	public const string categorySkullStuckSwamp = "skull_stuck_swamp";
	public const string categoryContactMummy = "contact_mummy";
	public const string categoryPartBodyStuckSwamp = "part_body_stuck_swamp";
	public const string categoryDropPartsBodyLava = "drop_parts_body_lava";
	public const string categoryJumpSpring = "jump_spring";
	public const string categoryCrashGround = "crash_ground_block";
	public const string categoryCrashIce = "crash_ice_block";
	public const string categoryCrashSand = "crash_sand_block";
	public const string categoryBringDownSandPlatform = "bring_down_sand_platform";
	public const string categoryFallBreakDown = "fall_break_down";
	public const string categoryFallThorns = "fall_thorns";
	public const string categoryDieLava = "die_lava";
	public const string categoryWinLevels3Star = "win_levels_3_star";
	public const string categoryCatchSwampDrop = "catch_swamp_drop";

	/// <summary>
	/// Slot states as stored in the save.
	/// </summary>
	public const string stateNew = "new";
	public const string stateWatched = "watched";
	public const string stateCompleted = "completed";
	public const string stateTaked = "taked";

	private LevelXmlParser levelData;
	private List<QuestData> questList = new List<QuestData>();
	/// <summary>
	/// 1-based quest numbers for the five slots, kept when the save has no slot_quest_number
	/// entries.
	/// </summary>
	private int[] slotNumbers = { 1, 4, 5, 2, 3 };
	/// <summary>
	/// Per-slot goal; for win_one_level it is a level number, for other categories the count to
	/// reach.
	/// </summary>
	private int[] slotGoal = new int[5];
	private string[] slotState = { stateNew, stateNew, stateNew, stateNew, stateNew };

	/// <summary>
	/// One quest definition plus its current progress.
	/// </summary>
	public struct QuestData
	{
		public string Type;
		public int LevelUnlock;
		public string Category;
		public int RangeMin;
		public int RangeMax;
		public int ProgressMax;
		public int ProgressCurrent;
		public int RewardType;
		public int RewardCount;
		public int IconNumber;
	};

	void DebugTrace(string message)
	{
	}

	/// <summary>
	/// Keeps one persistent instance across scene loads; a later duplicate destroys its own game
	/// object.
	/// </summary>
	public void Awake()
	{
		DontDestroyOnLoad(this);
		if (FindObjectsOfType(GetType()).Length > 1)
		{
			Destroy(gameObject);
		}
	}

	private void Start()
	{
		levelData = GameObject.Find("obj_global").GetComponent<LevelXmlParser>();
		LoadSave();
	}

	public void LoadSave()
	{
		Dictionary<string, string> logic = levelData.GetCoupleFromLogic("quest_params");
		Dictionary<string, string> slot_number = levelData.GetCoupleFromSave("slot_quest_number");
		Dictionary<string, string> slot_state = levelData.GetCoupleFromSave("slot_quest_state");
		Dictionary<string, string> slot_goal = levelData.GetCoupleFromSave("slot_current_goal");
		Dictionary<string, string> quest_progress = levelData.GetCoupleFromSave("quest_progress");

		char[] separator1 = new char[] { ',' };
		char[] separator2 = new char[] { '=' };

		string str;
		questList.Clear();
		// Quests are keyed from quest_1, so questList[j] is quest number j + 1. Fields missing
		// from a definition keep the defaults set here.
		for (int j = 0; j < logic.Count; j++)
		{
			QuestData quest_data = new QuestData();
			quest_data.Type = "fast";
			quest_data.LevelUnlock = 0;
			quest_data.Category = categoryWinOneLevel;
			quest_data.RangeMin = 0;
			quest_data.RangeMax = 1;
			quest_data.ProgressMax = 1;
			quest_data.ProgressCurrent = 0;
			quest_data.RewardType = 1;
			quest_data.RewardCount = 1;
			quest_data.IconNumber = 1;

			str = string.Empty;
			if (logic.TryGetValue("quest_" + (j + 1), out str))
			{
				// Definitions look like "type=fast,category=collect_hands,range_min=3"; spaces are
				// stripped, pairs split on ',' and names from values on '='. Unknown names are
				// ignored.
				str = str.Replace(" ", string.Empty);
				string[] args = str.Split(separator1);
				for (int i = 0; i < args.Length; i++)
				{
					string[] args2 = args[i].Split(separator2);
					switch (args2[0])
					{
						case "type":
							quest_data.Type = args2[1];
							break;

						case "level_unlock":
							quest_data.LevelUnlock = int.Parse(args2[1]);
							break;

						case "category":
							quest_data.Category = args2[1];
							break;

						case "range_min":
							quest_data.RangeMin = int.Parse(args2[1]);
							break;

						case "range_max":
							quest_data.RangeMax = int.Parse(args2[1]);
							break;

						case "progress_max":
							quest_data.ProgressMax = int.Parse(args2[1]);
							break;

						case "reward_type":
							quest_data.RewardType = int.Parse(args2[1]);
							break;

						case "reward_count":
							quest_data.RewardCount = int.Parse(args2[1]);
							break;

						case "icon_number":
							quest_data.IconNumber = int.Parse(args2[1]);
							break;
					}
				}
			}

			if (quest_progress.TryGetValue("quest_" + (j + 1).ToString(), out str))
			{
				quest_data.ProgressCurrent = int.Parse(str);
			}

			questList.Add(quest_data);
		}

		// Each slot keeps its built-in quest number or state unless the save has an entry for it.
		if (slot_number.Count > 0)
		{
			for (int i = 0; i < slotNumbers.Length; i++)
			{
				str = string.Empty;
				if (slot_number.TryGetValue("slot_quest_" + (i + 1).ToString(), out str))
				{
					slotNumbers[i] = int.Parse(str);
				}
			}
		}

		if (slot_state.Count > 0)
		{
			for (int i = 0; i < slotState.Length; i++)
			{
				str = string.Empty;
				if (slot_state.TryGetValue("slot_quest_" + (i + 1).ToString(), out str))
				{
					slotState[i] = str;
				}
			}
		}

		// A saved goal is reused; for counting categories it also replaces ProgressMax, since that
		// goal was drawn from the range. A slot with no saved goal gets a new one, which is also
		// saved.
		for (int i = 0; i < slotGoal.Length; i++)
		{
			str = string.Empty;
			if (slot_goal.TryGetValue("slot_quest_" + (i + 1).ToString(), out str))
			{
				slotGoal[i] = int.Parse(str);

				int quest_number = GetNumber(i);
				QuestData quest_data = questList[quest_number - 1];
				if (MaxIsGoal(quest_data.Category))
				{
					quest_data.ProgressMax = slotGoal[i];
					questList[quest_number - 1] = quest_data;
				}
			}
			else
			{
				GenerateGoalSlot(i);
			}
		}

		// The stamp is whole seconds since DateTime's zero point, as written by TakeReward, so
		// adding it to new DateTime() gives back the local time of the last reward.
		string reward_time_str = levelData.GetValueFromSave("quest_common", "quest_complete_seconds");
		double reward_seconds = 0.0;
		if (reward_time_str != string.Empty) reward_seconds = double.Parse(reward_time_str);
		System.DateTime old_time = new System.DateTime();
		old_time = old_time.AddSeconds(reward_seconds);

		bool isNextDay = IsNextDay(old_time, System.DateTime.Now);
		// Zero means no reward was ever taken, so nothing rotates.
		if (reward_seconds > 0 && isNextDay)
		{
			for (int i = 0; i < slotState.Length; i++)
			{
				// Only slots whose reward was taken are replaced; the new quest starts in state
				// new, the old quest's progress resets to 0 in memory and save, and a new goal is
				// drawn.
				if (slotState[i] == stateTaked)
				{
					int quest_number = GetNumber(i);
					string type = questList[quest_number - 1].Type;
					int new_number = FindNumberNewQuest(quest_number - 1, type);
					slotNumbers[i] = new_number + 1;
					slotState[i] = stateNew;

					QuestData quest_data = questList[quest_number - 1];
					quest_data.ProgressCurrent = 0;
					questList[quest_number - 1] = quest_data;

					levelData.UpdateValueSave("slot_quest_" + (i + 1).ToString(), "slot_quest_number", (new_number + 1).ToString());
					levelData.UpdateValueSave("slot_quest_" + (i + 1).ToString(), "slot_quest_state", stateNew);
					levelData.UpdateValueSave("quest_" + quest_number.ToString(), "quest_progress", "0");
					GenerateGoalSlot(i);
				}
			}
		}
	}

	/// <summary>
	/// Builds a new list in slot order; entries are struct copies, so changing them does not touch
	/// questList.
	/// </summary>
	public List<QuestData> GetList()
	{
		List<QuestData> list = new List<QuestData>();
		for (int i = 0; i < slotNumbers.Length; i++)
		{
			int number = slotNumbers[i] - 1;
			list.Add(questList[number]);
		}
		return list;
	}

	public int GetSlotsCount()
	{
		return slotNumbers.Length;
	}

	public int GetNumber(int index)
	{
		return slotNumbers[index];
	}

	public int GetGoal(int index)
	{
		return slotGoal[index];
	}

	public string GetStateSlot(int index)
	{
		return slotState[index];
	}

	public int GetRewardCount(int number)
	{
		return questList[number - 1].RewardCount;
	}

	/// <summary>
	/// The first loop only feeds DebugTrace.
	/// </summary>
	public bool IsHaveNew()
	{
		for (int i = 0; i < slotState.Length; i++)
		{
			DebugTrace((i + 1).ToString() + " " + slotState[i]);
		}

		for (int i = 0; i < slotState.Length; i++)
		{
			if (slotState[i] == stateNew)
				return true;
		}
		return false;
	}

	public bool IsHaveCompleted()
	{
		for (int i = 0; i < slotState.Length; i++)
		{
			if (slotState[i] == stateCompleted)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Draws and saves a goal for one slot. For win_one_level the goal is a level: min when
	/// playerMaxLevel is below min, else a random level one to three above it, since the int
	/// Random.Range excludes its upper bound (max level 10 gives 11, 12 or 13); ProgressMax is left
	/// alone. Other categories draw from RangeMin to RangeMax inclusive, and the goal becomes
	/// ProgressMax.
	/// </summary>
	private void GenerateGoalSlot(int index)
	{
		int quest_number = GetNumber(index);
		QuestData quest_data = questList[quest_number - 1];
		int min = quest_data.RangeMin;
		int max = quest_data.RangeMax;
		string category = quest_data.Category;

		int goal = 1;
		switch (category)
		{
			case categoryWinOneLevel:
				int current_level = levelData.playerMaxLevel;
				if (current_level < min)
					goal = min;
				else
					goal = Random.Range(current_level + 1, current_level + 4);
				break;

			default:
				goal = Random.Range(min, max + 1);
				quest_data.ProgressMax = goal;
				questList[quest_number - 1] = quest_data;
				break;
		}

		slotGoal[index] = goal;
		levelData.UpdateValueSave("slot_quest_" + (index + 1).ToString(), "slot_current_goal", goal.ToString());
		DebugTrace(index + "  " + category + "   Goal = " + slotGoal[index] + "  ProgressMax = " + quest_data.ProgressMax);
	}

	/// <summary>
	/// Marks every new slot as watched, in memory and save; other states stay.
	/// </summary>
	public void SetWatchAllSlots()
	{
		for (int i = 0; i < slotState.Length; i++)
		{
			if (slotState[i] == stateNew)
			{
				slotState[i] = stateWatched;
				levelData.UpdateValueSave("slot_quest_" + (i + 1).ToString(), "slot_quest_state", stateWatched);
			}
		}
	}

	/// <summary>
	/// Counts an event for the first slot whose quest has this category. If none matches,
	/// quest_data keeps its default fields, whose progress and max are both 0, so ChangeProgress
	/// leaves everything unchanged.
	/// </summary>
	public void TryChangeProgress(string category, int level = -1, int count = 1)
	{
		QuestData quest_data;
		quest_data = new QuestData();
		int quest_number = 0;

		//----------------------ищем есть ли такой квест в слотах
		int slot_index = 0;
		for (int i = 0; i < slotNumbers.Length; i++)
		{
			quest_number = slotNumbers[i];
			if (questList[quest_number - 1].Category == category)
			{
				slot_index = i;
				quest_data = questList[quest_number - 1];
				break;
			}
		}

		//----------------------проверяем задания специально для уровней
		switch (category)
		{
			// A level win counts only when level equals the level goal drawn for the slot.
			case categoryWinOneLevel:
				int goal_level = slotGoal[slot_index];
				if (goal_level == level)
				{
					ChangeProgress(slot_index, quest_number, quest_data, count);
				}
				break;

			default:
				ChangeProgress(slot_index, quest_number, quest_data, count);
				break;
		}

	}

	/// <summary>
	/// data is a struct copy, so the result must be stored back into questList. Progress stops at
	/// ProgressMax: with max 3, current 2 and count 5 it becomes 3 and the slot turns completed. A
	/// quest already at its max is not touched.
	/// </summary>
	private void ChangeProgress(int index_slot, int number_quest, QuestData data, int count)
	{
		if (data.ProgressCurrent != data.ProgressMax)
		{
			data.ProgressCurrent += count;
			if (data.ProgressCurrent > data.ProgressMax)
				data.ProgressCurrent = data.ProgressMax;
			if (data.ProgressCurrent == data.ProgressMax)
			{
				slotState[index_slot] = stateCompleted;
				levelData.UpdateValueSave("slot_quest_" + (index_slot + 1).ToString(), "slot_quest_state", stateCompleted);
			}

			questList[number_quest - 1] = data;
			levelData.UpdateValueSave("quest_" + number_quest.ToString(), "quest_progress", data.ProgressCurrent.ToString());
			DebugTrace(number_quest + "." + questList[number_quest - 1].Category + " progress = " + data.ProgressCurrent + "/" + data.ProgressMax);
		}
	}

	/// <summary>
	/// Records the time of the reward in whole seconds and marks the slot taken; the slot only gets
	/// a new quest in a LoadSave on a later day.
	/// </summary>
	public void TakeReward(int number_slot)
	{
		// Integer division of the ticks drops the fraction before the value becomes a double.
		double time_sec = System.DateTime.Now.Ticks / System.TimeSpan.TicksPerSecond;
		levelData.UpdateValueSave("quest_common", "quest_complete_seconds", time_sec.ToString());
		levelData.UpdateValueSave("slot_quest_" + (number_slot + 1).ToString(), "slot_quest_state", stateTaked);
		slotState[number_slot] = stateTaked;
	}

	/// <summary>
	/// True when the year grew, when the month grew within the same year, or when the day grew
	/// within the same month; 31 January to 1 February is true through the month test.
	/// </summary>
	private bool IsNextDay(System.DateTime old_dt, System.DateTime new_dt)
	{
		if (new_dt.Year > old_dt.Year)
		{
			return true;
		}
		if (new_dt.Year == old_dt.Year && new_dt.Month > old_dt.Month)
		{
			return true;
		}
		if (new_dt.Month == old_dt.Month && new_dt.Day > old_dt.Day)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Walks questList once, starting after old_index and wrapping to 0, and returns the first
	/// index of the same type whose LevelUnlock is at most playerMaxLevel and which no slot holds.
	/// Returns old_index when none qualifies, so the slot keeps its quest.
	/// </summary>
	private int FindNumberNewQuest(int old_index, string type)
	{
		DebugTrace("old index = " + old_index);
		int index = old_index;
		for (int i = 0; i < questList.Count; i++)
		{
			index++;
			if (index >= questList.Count) index = 0;
			DebugTrace("new index = " + index + "  category = " + questList[index].Category);

			//---------------Проверим условие по смене уровня
			int current_level = levelData.playerMaxLevel;
			int quest_level = questList[index].LevelUnlock;
			string quest_type = questList[index].Type;
			DebugTrace(type + " = " + quest_type + "  Current Level  " + current_level + " >= " + quest_level);
			if (type == quest_type && current_level >= quest_level)
			{
				//---------------Проверим чтобы этой задачи не было уже в списке
				bool isAlreadyContain = false;
				for (int j = 0; j < slotNumbers.Length; j++)
				{
					if (slotNumbers[j] - 1 == index)
					{
						isAlreadyContain = true;
						DebugTrace("already get № " + index);
						break;
					}
				}
				if (!isAlreadyContain)
				{
					DebugTrace("RETURN № " + index);
					return index;
				}
			}
		}

		return old_index;
	}

	/// <summary>
	/// Only win_one_level keeps ProgressMax from the logic data, as its goal is a level number
	/// rather than a count.
	/// </summary>
	private bool MaxIsGoal(string category)
	{
		if (category == categoryWinOneLevel)
		{
			return false;
		}

		return true;
	}
}
