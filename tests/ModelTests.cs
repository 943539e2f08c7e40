using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

// Quests, skins, collection, saves, texts, Steam stats and the small helpers (jobs 6, 7, 8, 23, 24, 25, 26).
public class ModelTests
{
	// The tutorial the menu opens after a level (if any), closed as a player does once it can be.
	static void CloseTutorial()
	{
		// Nothing is done when no tutorial is open. The first wait lets the tutorial accept Enter,
		// the second lets it close.
		if (Play.IsOpen("dlg_tutorial")) Play.Do("wait 1", "press Return", "wait 1");
	}

	static int Keys()
	{
		// Reads the panel's text, so it throws when that text is not a whole number.
		return int.Parse(Play.Text("txt_panel_goldkey_count"));
	}

	static bool Shown(string path)
	{
		return GameObject.Find(path) != null;
	}

	static string SpriteName(string path)
	{
		return GameObject.Find(path).GetComponent<SpriteRenderer>().sprite.name;
	}

	static int Stat(string name)
	{
		int value;
		// -1 marks a stat GetStat did not find, apart from a real 0.
		return SteamUserStats.GetStat(name, out value) ? value : -1;
	}

	static string Decrypt(string file)
	{
		return Common.DataProtection.Decrypt(File.ReadAllText(file), "ENCRYPTION_KEY_PLACEHOLDER");
	}

	// Job 6: the body taken in level 1 completes its quest; after the win the quest dialog shows five quests and gives its reward.
	[Fact]
	public void QuestDoneInALevelGivesItsReward()
	{
		Play.NewGame();
		Play.StartLevel(1);
		// Takes the body at element_5_3 with Q, then wins at element_19_3. The last wait covers
		// the way back to the menu.
		Play.Do("enter element_5_3", "press Q", "enter element_19_3", "wait 2", "press Return", "wait 4");
		CloseTutorial();
		Assert.Contains("dialog dlg_quest opened", Play.Do("click btn_panel_quest"));
		Assert.Equal(new[] { "Win level 2", "Take the body (1)", "Take the shovel (1)", "Take the hands (1)", "Take the feet (1)" },
			Enumerable.Range(0, 5).Select(i => Play.Text("quest_slot_" + i + "/txt_quest_text")));
		Assert.Equal("2", Play.Text("quest_slot_0/txt_quest_progress"));
		Assert.Equal("1/1", Play.Text("quest_slot_1/txt_quest_progress"));
		Assert.False(Shown("quest_slot_0/btn_quest_take"));
		Assert.True(Shown("quest_slot_1/btn_quest_take"));
		int keys = Keys();
		// DownArrow picks slot 1 and Enter takes its reward of one key.
		Assert.Contains("mark shown: quest_slot_1/spr_quest_done", Play.Do("press DownArrow", "press Return"));
		Assert.Equal(keys + 1, Keys());
	}

	// Job 6 rules: "win level N" done by winning N; a reward taken once; the marker shows new or completed quests only; taken slots renew on a later day, not the same day.
	[Fact]
	public void QuestRewardOnceMarkerAndRenewalOnALaterDay()
	{
		Play.NewGame();
		Play.Progress(2);
		CloseTutorial();
		Assert.True(Shown("spr_panel_quest_sing"));
		Play.Do("click btn_panel_quest");
		Assert.False(Shown("quest_slot_0/btn_quest_take"));
		Assert.Contains("mark hidden: btn_panel_quest/spr_panel_quest_sing", Play.Do("press Escape", "wait 1"));

		Play.StartLevel(2);
		// Winning level 2 completes "Win level 2".
		Play.Do("click btn_cheats", "click btn_cheat_win_1", "wait 2", "press Return", "wait 4");
		CloseTutorial();
		Assert.True(Shown("spr_panel_quest_sing"));
		Play.Do("click btn_panel_quest");
		int keys = Keys();
		// The second Enter on the taken slot adds nothing, so the 3 keys are a single reward.
		Play.Do("press Return", "press Return");
		Assert.Equal(keys + 3, Keys());
		Assert.True(Shown("quest_slot_0/spr_quest_done"));
		Play.Do("press Escape", "wait 1");
		Assert.False(Shown("spr_panel_quest_sing"));

		Play.Restart();
		Play.Do("click btn_panel_quest");
		Assert.True(Shown("quest_slot_0/spr_quest_done"));
		Assert.False(Shown("spr_panel_quest_sing"));
		string taken = Play.Save.GetValueFromSave("quest_common", "quest_complete_seconds");
		// Setting the completion time back 86400 s, one day, makes the next start a later day.
		Play.Save.UpdateValueSave("quest_common", "quest_complete_seconds", (double.Parse(taken) - 86400).ToString());
		Play.Restart();
		Assert.True(Shown("spr_panel_quest_sing"));
		Play.Do("click btn_panel_quest");
		Assert.StartsWith("Break ", Play.Text("quest_slot_0/txt_quest_text"));
		Assert.StartsWith("0/", Play.Text("quest_slot_0/txt_quest_progress"));
		Assert.False(Shown("quest_slot_0/spr_quest_done"));
	}

	// Job 7: a skin bought for gold keys is current, still owned after a restart, and dresses the player and the items in the next level.
	[Fact]
	public void SkinBoughtIsKeptAndDressesThePlayer()
	{
		Play.NewGame();
		// 12 keys against a price of 10 leave 2.
		Play.Progress(5, 12);
		CloseTutorial();
		Assert.Contains("dialog dlg_skins opened", Play.Do("click btn_panel_skins"));
		Assert.Equal("10", Play.Text("skin_slot_1/txt_slot_price"));
		Assert.Contains("mark shown: skin_slot_1/spr_slot_current", Play.Do("press RightArrow", "press Return"));
		Assert.Equal(2, Keys());
		Play.Restart();
		Play.Do("click btn_panel_skins");
		Assert.Equal("Owned", Play.Text("skin_slot_1/txt_slot_price"));
		Assert.True(Shown("skin_slot_1/spr_slot_current"));
		Play.Do("press Escape", "wait 1");
		string shown = Play.StartLevel(1);
		Assert.Contains("head allSprAvatar_8", shown);
		Assert.Contains("element_5_3 Item1 allSprAvatar_7,", shown);
		Play.Do("enter element_5_3", "press Q");
		Assert.Equal("allSprAvatar_7", SpriteName("player/player_center/spine/ribs/bodys/body_1"));
	}

	// Job 7 rules: too few keys: DialogInfo, nothing paid or owned, the skins dialog answers again after it; effects bought alike; an owned one chosen free; the choice kept.
	[Fact]
	public void SkinTooDearRefusedAndEffectChosen()
	{
		Play.NewGame();
		// 9 keys are one short of the first skin's 10.
		Play.Progress(5, 9);
		CloseTutorial();
		Play.Do("click btn_panel_skins");
		Assert.Contains("dialog dlg_info opened", Play.Do("press RightArrow", "press Return"));
		Assert.Equal("Not enough gold keys", Play.Text("txt_info_message"));
		Assert.Contains("dialog dlg_info closed", Play.Do("click OK"));
		Assert.Equal(9, Keys());
		Assert.Equal("10", Play.Text("skin_slot_1/txt_slot_price"));
		Assert.True(Shown("skin_slot_0/spr_slot_current"));

		// The first effect costs 5 here: 9 keys become 4.
		Play.Do("press DownArrow", "press RightArrow", "press Return");
		Assert.Equal(4, Keys());
		Assert.Equal("Owned", Play.Text("fx_slot_1/txt_slot_price"));
		Assert.True(Shown("fx_slot_1/spr_slot_current"));
		// Effect 0 is already owned, so choosing it costs nothing.
		Play.Do("press LeftArrow", "press Return");
		Assert.Equal(4, Keys());
		Play.Restart();
		Play.Do("click btn_panel_skins");
		Assert.True(Shown("fx_slot_0/spr_slot_current"));
		Assert.Equal("Owned", Play.Text("fx_slot_1/txt_slot_price"));
		Assert.Equal(4, Keys());
		// Effect 1 is owned now, so it is chosen again for free and shows as the level's trail.
		Play.Do("press DownArrow", "press RightArrow", "press Return", "press Escape", "wait 1");
		Assert.Contains("trail allTexturesFx_1", Play.StartLevel(1));
	}

	// Job 8: the parts found in levels 1-5 complete an item: the marker and the craft tutorial show, it is crafted for its gold keys.
	[Fact]
	public void CollectionPartsFoundCompleteAnItemToCraft()
	{
		Play.NewGame();
		for (int level = 1; level <= 5; level++)
		{
			// A win can open a tutorial, which is closed before the marker is checked.
			CloseTutorial();
			// The marker must stay off until the fifth part is found.
			Assert.False(Shown("spr_panel_collection_sing"));
			Play.StartLevel(level);
			Play.Do("enter #Collection", "enter #EndLevel", "wait 2", "press Return", "wait 5");
		}
		Assert.True(Shown("spr_panel_collection_sing"));
		Assert.Equal("An item is complete: craft it here.", Play.Text("txt_tutorial_message"));
		string shown = Play.Do("click btn_tutorial_frame");
		Assert.Contains("dialog dlg_collection opened", shown);
		Assert.Contains("collection: item 1 parts 1,2,3,4,5", shown);
		Play.Do("press DownArrow", "press Return");
		Assert.Equal("1/15", Play.Text("txt_collection_counter"));
		Assert.Equal(13, Keys());
		Assert.Contains("collection_button", Play.Save.GetListFromSave("tutorials", "tutorial"));
		Assert.Contains("mark hidden: btn_panel_collection/spr_panel_collection_sing", Play.Do("press Escape", "wait 1"));
	}

	// Job 8 rules: too few keys: DialogInfo, nothing paid or crafted; with enough keys crafted once; kept after a restart with the marker off.
	[Fact]
	public void CollectionCraftRefusedWithoutKeysThenKept()
	{
		Play.NewGame();
		// All five parts of item 1 are found but it is not crafted.
		Play.Save.UpdateValueSave("collection_item_1", "collection_item_params", "crafted = False; parts = True,True,True,True,True");
		Play.Progress(3, 4);
		CloseTutorial();
		Assert.True(Shown("spr_panel_collection_sing"));
		Play.Do("click btn_panel_collection");
		Assert.Contains("dialog dlg_info opened", Play.Do("press DownArrow", "press Return"));
		Assert.Equal(4, Keys());
		Assert.Equal("0/15", Play.Text("txt_collection_counter"));
		// The cheat adds 10 keys: 4 + 10 = 14. The craft leaves 9, so it cost 5.
		Play.Do("press Escape", "click btn_cheats", "click btn_cheat_goldkey", "press Return", "press Return");
		Assert.Equal(9, Keys());
		Assert.Equal("1/15", Play.Text("txt_collection_counter"));
		Assert.False(Shown("items_slot_0"));
		Play.Restart();
		Assert.False(Shown("spr_panel_collection_sing"));
		Play.Do("click btn_panel_collection");
		Assert.Equal("1/15", Play.Text("txt_collection_counter"));
		Assert.Contains("crafted = True", Play.Save.GetValueFromSave("collection_item_1", "collection_item_params"));
	}

	// Job 23: the progress is saved encrypted under the Steam user's folder, with the common config beside it, and read back on the next start.
	[Fact]
	public void ProgressSavedEncryptedAndReadAfterRestart()
	{
		Play.NewGame("76561198000000023");
		Play.StartLevel(1);
		Play.Do("enter element_19_3", "wait 2", "press Return", "wait 4");
		Assert.Contains("levels: 60 buttons, open 1-2, stars 1:3", Play.Restart());
		string folder = Path.Combine(Play.DataPath, "Data", "profile_76561198000000023");
		string save = Path.Combine(folder, "config_1.data");
		// The raw file shows no tag in plain text; only the decrypted text does.
		Assert.DoesNotContain("max_level", File.ReadAllText(save));
		Assert.Contains("<max_level>2</max_level>", Decrypt(save));
		Assert.Contains("<number_slot>1</number_slot>", Decrypt(Path.Combine(folder, "config.data")));
	}

	// Job 23 rules: an older save in Data/ moves into the Steam user's folder on the first start; another Steam user starts afresh, the first keeps his.
	[Fact]
	public void OlderSaveMovesIntoTheSteamUsersFolder()
	{
		Play.NewGame("111");
		Play.Progress(3);
		string data = Path.Combine(Play.DataPath, "Data"), folder = Path.Combine(data, "profile_111");
		// Moving the files up into Data/ and removing the folder lays the save out the older way.
		foreach (string file in Directory.GetFiles(folder)) File.Move(file, Path.Combine(data, Path.GetFileName(file)));
		Directory.Delete(folder);
		Assert.Contains("open 1-3,", Play.Restart());
		// After the move Data/ holds no files of its own, only user folders.
		Assert.Empty(Directory.GetFiles(data));
		Assert.True(File.Exists(Path.Combine(folder, "config_1.data")));
		// Another STEAM_USER_ID gets its own folder and a fresh save.
		Environment.SetEnvironmentVariable("STEAM_USER_ID", "222");
		Assert.Contains("open 1,", Play.Restart());
		Assert.True(File.Exists(Path.Combine(data, "profile_222", "config_1.data")));
		Environment.SetEnvironmentVariable("STEAM_USER_ID", "111");
		Assert.Contains("open 1-3,", Play.Restart());
		// A build without the Steam object keeps the saves in Data/ itself.
		GameObject.Find("model_steam").SetActive(false);
		LevelXmlParser parser = new GameObject().AddComponent<LevelXmlParser>();
		parser.LoadFromXml("_1");
		parser.UpdateValueSave("player_info", "max_level", "5");
		Assert.Contains("<max_level>5</max_level>", Decrypt(Path.Combine(data, "config_1.data")));
	}

	// Job 24: the menu's texts come from the shipped strings of the system language.
	[Fact]
	public void TextsInTheSystemLanguage()
	{
		Play.NewGame();
		Game.Start(Play.DataPath);
		Engine.Language = SystemLanguage.Russian;
		// The wait lets the menu show its texts in the language just set.
		Play.Do("wait 2");
		Assert.Equal("Мир 1", Play.Text("txt_pages_caption"));
		Assert.Contains("txt_pause_row: Продолжить", Play.Do("press Escape"));
	}

	// Job 24 rules: a language without its own strings gets English; a text id that is missing gives an empty string.
	[Fact]
	public void TextsEnglishByDefaultAndMissingIdEmpty()
	{
		Play.NewGame();
		Game.Start(Play.DataPath);
		Engine.Language = SystemLanguage.Italian;
		Play.Do("wait 2");
		Assert.Equal("World 1", Play.Text("txt_pages_caption"));
		Assert.Equal(string.Empty, Play.Get<GameXmlParser>("obj_common").GetRowText("str_no_such_text"));
	}

	// Job 25: a key taken and a level won reach the Steam stand-in's stats.
	[Fact]
	public void WinAndKeyReachSteam()
	{
		Play.NewGame();
		Play.StartLevel(1);
		// element_17_3 holds the key, which is counted before the win at element_19_3.
		Assert.Contains("steam: m_nWinLevels 0, m_nFoundKey 1,", Play.Do("enter element_17_3"));
		Assert.Contains("steam: m_nWinLevels 1, m_nFoundKey 1,", Play.Do("enter element_19_3"));
	}

	// Job 25 rules: the first scatter, lava death and swamp are flags; a level won again counts once; 3-star wins are counted and stay after the menu;
	// the saves land under the STEAM_USER_ID's folder.
	[Fact]
	public void SteamFlagsAndCounts()
	{
		Play.NewGame("76561198000000025");
		Assert.True(Directory.Exists(Path.Combine(Play.DataPath, "Data", "profile_76561198000000025")));
		Play.StartLevel(1);
		Play.Do("land");
		Assert.Equal(1, Stat("m_isFirstScattered"));
		Play.Do("enter element_3_4");
		Assert.Equal(1, Stat("m_isFirstDiedLava"));
		// DownArrow and Enter pick the row that restarts the level; the exit is then reached for a
		// 3-star win.
		Play.Do("press DownArrow", "press Return", "wait 3", "enter element_19_3", "wait 2");
		Assert.Equal(1, Stat("m_nWinLevels3Stars"));
		// Winning the same level again leaves m_nWinLevels at 1.
		Play.Do("press DownArrow", "press Return", "wait 3", "enter element_19_3", "wait 2");
		Assert.Equal(1, Stat("m_nWinLevels"));
		Play.Do("press DownArrow", "press DownArrow", "press Return", "wait 4");
		// Read right after returning to the menu, then checked at the end to show the count did
		// not drop.
		int threeStarsAfterMenu = Stat("m_nWinLevels3Stars");
		CloseTutorial();
		Play.StartLevel(2);
		// Still 0 before the swamp, so only the jump at element_12_5 sets it.
		Assert.Equal(0, Stat("m_isFirstJumpSwamp"));
		Play.Do("enter element_12_5");
		Assert.Equal(1, Stat("m_isFirstJumpSwamp"));
		Assert.Equal(1, threeStarsAfterMenu);
	}

	// Job 26: while the app is paused a lock covers the game; it goes shortly after resuming.
	[Fact]
	public void PauseLockCoversTheGameWhilePaused()
	{
		Play.NewGame();
		Assert.Contains("mark shown: obj_pause_lock/spr_pause_lock", Play.Do("pause"));
		// While paused, a click lands on the lock, not on the level button.
		Assert.Contains("covered by spr_pause_lock", Play.Do("click btn_lvl_1"));
		Play.Do("resume");
		Assert.Contains("mark hidden: obj_pause_lock/spr_pause_lock", Play.Do("wait 0.2"));
		Assert.Contains("scene: loading", Play.Do("click btn_lvl_1"));
	}

	// Job 26 rules: the blackout ends and frees the input; Locking blocks keys and clicks until every lock is undone; the loading screen plays the logo sound.
	[Fact]
	public void BlackoutLockingAndLogoSound()
	{
		Play.NewGame();
		Assert.False(Shown("obj_blackout"));
		Assert.False(Shown("Lock"));
		Locking locking = Play.Get<Locking>("obj_common");
		// Two locks need two unlocks, so after the first one input is still blocked.
		locking.Lock();
		locking.Lock();
		try
		{
			locking.Unlock();
			Assert.DoesNotContain("dlg_pause", Play.Do("press Escape"));
			Assert.Contains("covered by Lock", Play.Do("click btn_lvl_1"));
		}
		finally
		{
			// The last unlock runs even when an assert fails, so the counter is back at zero
			// afterwards.
			locking.Unlock();
		}
		Assert.Contains("dialog dlg_pause opened", Play.Do("press Escape"));

		// Closes the pause before a level is started.
		Play.Do("press Escape");
		Play.StartLevel(1);
		Assert.Contains("sound: aud_logo_bones", Play.Do("enter element_19_3", "wait 2", "press Return"));
	}

	// Job 26 rules: DebugBones shows the last 20 trace lines on screen, kept in every scene.
	[Fact]
	public void DebugTraceLinesOnScreen()
	{
		Play.NewGame();
		DebugBones debug = Play.Get<DebugBones>("obj_debug");
		// 21 lines against a limit of 20, so "trace 1" is dropped and 2 to 21 remain.
		for (int i = 1; i <= 21; i++) debug.Trace("trace " + i);
		Play.StartLevel(1);
		Assert.Equal(Enumerable.Range(2, 20).Select(i => "trace " + i), Engine.Labels);
		// Exactly one DebugBones exists after the scene change, so it is kept, not made again.
		Assert.Single(Engine.AllObjects, obj => obj.GetComponent<DebugBones>() != null);
	}
}
