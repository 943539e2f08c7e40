/*
 * Drives the menu and its dialogs through Play and checks the text each step reports, the active
 * scene and the values in the save. Every test first resets the game with Reach or Play.NewGame,
 * then sends key presses, clicks, scrolls and waits, and searches the returned output for lines
 * such as "selected: …" or "dialog … opened". Keys, ProfileSettings and ControlRows only build
 * command lists for Play.Do. ProfileSettings and ControlRows begin with Escape, so they expect the
 * menu with no dialog open. Play.Restart is called after a change to check that the change was
 * stored in the save.
 */
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Jobs 2-5 and 9-13: the menu, its dialogs and the cheats, played with the host's keys and clicks.
public class MenuTests
{
	// A player at max_level with gold keys, 3 stars on the first `starred` levels and (unless told otherwise) the menu tutorials seen.
	static string Reach(int max_level, int keys = 0, int starred = 0, bool seen = true)
	{
		// The save is reset before any tutorial or star entry is written, so the earlier test's
		// data cannot leak into these entries before Progress runs.
		Play.NewGame();
		// Marking these four tutorial ids as seen stops menu tutorials from opening and taking the
		// keys a test sends; seen: false leaves them unmarked, as Job 5 needs.
		if (seen) foreach (string id in new[] { "quest_button", "collection_first", "skins_button", "collection_button" }) Play.Save.AddData("tutorials", "tutorial", id);
		// Stars are stored as the string "3" for levels 1 to starred, so starred 7 gives 7 × 3 =
		// 21 stars, the 21/20 that Job 4 reads.
		for (int i = 1; i <= starred; i++) Play.Save.UpdateValueSave("level" + i, "stars_count", "3");
		// Returns Progress's output, so callers can assert on the starting selection, for example
		// "selected: btn_lvl_20".
		return Play.Progress(max_level, keys);
	}

	static string Keys(params string[] keys)
	{
		// Each key becomes a "press" command and all of them go to one Do call, so the returned
		// text covers every step in order.
		return Play.Do(keys.Select(key => "press " + key).ToArray());
	}

	static string Scene
	{
		// Read after a wait, this shows whether the loading screen has reached "level" or gone
		// back to "menu".
		get { return SceneManager.GetActiveScene().name; }
	}

	static string Saved(string group, string variable)
	{
		// Reads the stored value rather than the label, so an assertion on it checks what a
		// restart would load.
		return Play.Save.GetValueFromSave(group, variable);
	}

	// Pause → Profile → the row of that slot → its settings (Back, Select, Delete).
	static string ProfileSettings(int slot)
	{
		// Escape opens the pause, DownArrow moves from Resume to Profile and Return opens it. Then
		// slot DownArrows walk the rows (two for slot 2, ending on "2 (empty)") and the last
		// Return opens that row's settings. All three outputs are joined so the caller sees the
		// profile rows too.
		return Keys("Escape", "DownArrow", "Return") + Keys(Enumerable.Repeat("DownArrow", slot).ToArray()) + Keys("Return");
	}

	// Pause → Controls → Keyboard (or Gamepad).
	static string ControlRows(bool gamepad = false)
	{
		// Up twice from Resume wraps past Quit to Controls, the fifth of the six rows listed in
		// Job 9. Gamepad sits one row below Keyboard, hence the extra DownArrow.
		return Keys("Escape", "UpArrow", "UpArrow", "Return", "DownArrow") + Keys(gamepad ? new[] { "DownArrow", "Return" } : new[] { "Return" });
	}

	// Job 2: arrows walk the level buttons across pages, Enter starts the chosen level through the loading screen.
	[Fact]
	public void Job2_KeysWalkAcrossPagesAndEnterStartsTheLevel()
	{
		// At max level 20 the selection starts on level 20, on the page captioned World 2.
		Assert.Contains("selected: btn_lvl_20", Reach(20));
		Assert.Equal("World 2", Play.Text("txt_pages_caption"));
		Assert.Equal("- 2 -", Play.Text("txt_pages_count"));
		// Five LeftArrows step 20 to 15 and cross to the World 1 page; the wait lets the page
		// change finish before the caption is read.
		string shown = Keys("LeftArrow", "LeftArrow", "LeftArrow", "LeftArrow", "LeftArrow") + Play.Do("wait 0.5");
		Assert.Contains("selected: btn_lvl_15", shown);
		Assert.Contains("txt_pages_caption: World 1", shown);
		// One RightArrow from 15 goes back over the page edge to 16, so 15 and 16 lie on different
		// pages.
		shown = Keys("RightArrow") + Play.Do("wait 0.5");
		Assert.Contains("selected: btn_lvl_16", shown);
		Assert.Equal("World 2", Play.Text("txt_pages_caption"));
		Assert.Equal("- 2 -", Play.Text("txt_pages_count"));
		// The wait of 3 seconds covers the loading screen. The level panel then shows 15, which
		// proves the LeftArrow moved off 16 before Return.
		shown = Keys("LeftArrow", "Return") + Play.Do("wait 3");
		Assert.Contains("scene: loading", shown);
		Assert.Equal("level", Scene);
		Assert.Equal("Level 15", Play.Text("txt_panel_level"));
	}

	/// <summary>
	/// The selection stays inside the level block and the side panels, and it moves only onto
	/// panels that are unlocked.
	/// </summary>
	[Fact]
	public void SelecterKeepsToTheBlockAndReachesUnlockedSidePanels()
	{
		Reach(20);
		// From level 20, RightArrow and DownArrow report no selection, so the selection stays
		// where it is at that edge.
		Assert.DoesNotContain("selected", Keys("RightArrow", "DownArrow"));
		Assert.Contains("selected: btn_lvl_16", Keys("LeftArrow", "LeftArrow", "LeftArrow", "LeftArrow"));
		// UpArrow from 16, the first button of its page, leads into the panels, and RightArrow
		// walks from quest to skins.
		string shown = Keys("UpArrow", "RightArrow", "RightArrow");
		Assert.Contains("selected: btn_panel_quest", shown);
		Assert.Contains("selected: btn_panel_skins", shown);
		Assert.DoesNotContain("selected", Keys("RightArrow", "UpArrow"));
		// LeftArrow from skins reaches collection, as the assertion shows.
		Assert.Contains("selected: btn_panel_collection", Keys("LeftArrow"));
		Assert.Contains("dialog dlg_collection opened", Keys("Return"));
		// Escape closes the collection dialog and DownArrow returns to the level it left from.
		Assert.Contains("selected: btn_lvl_16", Keys("Escape", "DownArrow"));
		// UpArrow moves one row of five: 15 → 10 → 5.
		Assert.Contains("selected: btn_lvl_5", Keys("LeftArrow", "UpArrow", "UpArrow"));
		Assert.Contains("selected: btn_lvl_15", Keys("DownArrow", "DownArrow"));
		// Past 15 there is no lower row, so nothing is selected.
		Assert.DoesNotContain("selected", Keys("DownArrow"));
		// With no dialog open, Escape opens the pause.
		Assert.Contains("dialog dlg_pause opened", Keys("Escape"));

		// Only the unlocked panels are reached (none on level 1); a locked level takes no click, an open one starts by a click or Jump.
		Reach(2);
		// At max level 2 only the quest panel is unlocked, so the RightArrow toward skins moves
		// nothing.
		Assert.Contains("selected: btn_panel_quest", Keys("UpArrow"));
		Assert.DoesNotContain("selected", Keys("RightArrow"));
		Reach(1);
		Assert.DoesNotContain("selected", Keys("UpArrow"));
		Assert.Equal("btn_lvl_2 is not clickable", Play.Do("click btn_lvl_2"));
		// W is the default Jump key (see the control rows below) and starts the selected level 1.
		Keys("W");
		Play.Do("wait 3");
		Assert.Equal("Level 1", Play.Text("txt_panel_level"));
		Reach(3);
		Play.StartLevel(2);
		Assert.Equal("Level 2", Play.Text("txt_panel_level"));
	}

	// Job 3: a profile chosen in the pause dialog becomes current and is still current after a restart.
	[Fact]
	public void Job3_ProfileChosenInPauseStaysAfterRestart()
	{
		Reach(20);
		// The output of this call includes the pause's current-profile line as well as the rows.
		string shown = ProfileSettings(2);
		Assert.Contains("current profile: 1 (Level 20)", shown);
		Assert.Contains("txt_profile_row: 2 (empty)", shown);
		// DownArrow moves from Back to Select; the wait lets the level buttons rebuild for the new
		// slot.
		shown = Keys("DownArrow", "Return") + Play.Do("wait 0.5");
		Assert.Contains("current profile: 2 (empty)", shown);
		Assert.Contains("levels: 60 buttons, open 1,", shown);
		// Only level 1 open after a restart shows the chosen slot was stored as current.
		shown = Play.Restart();
		Assert.Contains("levels: 60 buttons, open 1,", shown);
		shown = Keys("Escape", "DownArrow", "Return");
		Assert.Contains("txt_profile_row: 1 (Level 20)", shown);
		Assert.Contains("current profile: 2 (empty)", shown);
	}

	// A click on a profile row acts on that row's slot, not on the row selected by keys.
	[Fact]
	public void ClickedProfileRowIsTheOneChosenOrDeleted()
	{
		Reach(20);
		// Clicks name rows by their text, so slot 2 is chosen without any arrow key moving the
		// selection.
		string shown = Play.Do("click btn_pause", "click Profile", "click 2 (empty)", "click Select", "wait 0.5");
		Assert.Contains("current profile: 2 (empty)", shown);
		// This is the whole summary of a fresh profile: one open level and worlds 2 to 4 locked.
		Assert.Contains("levels: 60 buttons, open 1, keys 1-60, locked worlds 2 3 4", shown);
		Play.Do("press Escape", "press Escape", "wait 0.5");
		Assert.Contains("scene: level", Play.StartLevel(1));
		Assert.Contains("current profile: 2 (empty)", Play.Restart() + Play.Do("click btn_pause", "click Profile"));
		// Slot 1 is not current here, so its deletion empties its row while slot 2 stays current.
		shown = Play.Do("click 1 (Level 20)", "click Delete", "click btn_universal_right", "wait 0.5");
		Assert.Contains("txt_profile_row: 1 (empty)", shown);
	}

	/// <summary>
	/// A delete must be confirmed; deleting the current slot rebuilds the menu as a fresh game.
	/// </summary>
	[Fact]
	public void DeletingAProfileAsksFirstAndRebuildsTheCurrentOne()
	{
		Reach(20, 5);
		ProfileSettings(2);
		// Slot 2 is empty and not current, so confirming its deletion shows the question but no
		// "levels:" rebuild, and slot 1 stays current.
		string shown = Keys("DownArrow", "DownArrow", "Return", "RightArrow", "Return") + Play.Do("wait 0.5");
		Assert.Contains("txt_universal_message: Delete this profile?", shown);
		Assert.DoesNotContain("levels:", shown);
		Assert.Contains("current profile: 1 (Level 20)", shown);
		Keys("DownArrow", "Return");
		shown = Keys("DownArrow", "DownArrow", "Return");
		Assert.Contains("dialog dlg_universal opened", shown);
		// The confirm dialog opens on Close, so a plain Return (next step) cancels and max_level
		// stays 20.
		Assert.Contains("selected: btn_universal_left (Close)", shown);
		shown = Keys("Return") + Play.Do("wait 0.5");
		Assert.Contains("dialog dlg_universal closed", shown);
		Assert.Equal("20", Saved("player_info", "max_level"));
		// Return reopens the question, DownArrow reaches the confirm button and Return deletes the
		// current slot 1, which resets levels, side panels and keys.
		shown = Keys("Return", "DownArrow", "Return") + Play.Do("wait 0.5");
		Assert.Contains("dialog dlg_universal closed", shown);
		Assert.Contains("txt_profile_row: 1 (empty)", shown);
		Assert.Contains("levels: 60 buttons, open 1,", shown);
		Assert.Contains("side panels: none", shown);
		Assert.Contains("txt_panel_goldkey_count: 0", shown);
		Assert.Contains("levels: 60 buttons, open 1, keys 1-60, locked worlds 2 3 4", Play.Restart());
	}

	// Job 4: the locked world's price is paid in gold keys and the world opens with its animation.
	[Fact]
	public void Job4_PayingTheKeysOpensTheNextWorld()
	{
		// Reach(16, 12, 7) gives 12 keys and 21 stars, and the selection starts on world 2's lock.
		Assert.Contains("selected: scr_2_lock", Reach(16, 12, 7));
		string shown = Keys("Return");
		Assert.Contains("dialog dlg_opening opened", shown);
		Assert.Contains("txt_opening_goldkey_count: 10", shown);
		Assert.Contains("txt_opening_stars_count: 21/20", shown);
		Assert.Contains("selected: btn_opening_open (Open)", shown);
		// Opening pays the price: 12 − 10 = 2 keys are left, and world 2 leaves the locked list.
		shown = Keys("Return") + Play.Do("wait 0.5");
		Assert.Contains("sound: aud_revert", shown);
		Assert.Contains("fx_unlock_world", shown);
		Assert.Contains("txt_panel_goldkey_count: 2", shown);
		Assert.Contains("levels: 60 buttons, open 1-16, stars 1:3 2:3 3:3 4:3 5:3 6:3 7:3, keys 1-60, locked worlds 3 4", shown);
		// The restart and the saved goldkey_count show that both the payment and the unlock were
		// stored.
		Assert.Contains("locked worlds 3 4", Play.Restart());
		Assert.Equal("2", Saved("player_info", "goldkey_count"));
	}

	/// <summary>
	/// With too few keys, and with too few stars, nothing is paid and the world stays locked.
	/// </summary>
	[Fact]
	public void TooFewKeysOpenNoWorld()
	{
		Reach(16, 5, 7);
		string shown = Keys("Return");
		// With 5 of the 10 keys, Open is not in the key rows, so Close is selected.
		Assert.Contains("selected: Close", shown);
		// A click still reaches Open and gets the info dialog instead of an unlock.
		shown = Play.Do("click btn_opening_open");
		Assert.Contains("dialog dlg_info opened", shown);
		Assert.Contains("txt_info_message: Not enough gold keys", shown);
		// Each Return closes one dialog, the info dialog first.
		Assert.Contains("dialog dlg_info closed", Keys("Return"));
		Assert.Contains("dialog dlg_opening closed", Keys("Return"));
		Assert.Equal("5", Play.Text("txt_panel_goldkey_count"));
		Assert.Contains("locked worlds 2 3 4", Play.Restart());

		// Enough keys but too few stars: Open, left out of the rows, takes no click either.
		Reach(16, 15, 5);
		Assert.Contains("txt_opening_stars_count: 15/20", Keys("Return"));
		// The click gives the same keys message here, and the next lines show no key was spent.
		Assert.Contains("txt_info_message: Not enough gold keys", Play.Do("click btn_opening_open"));
		Assert.Equal("15", Play.Text("txt_panel_goldkey_count"));
		Assert.Contains("locked worlds 2 3 4", Play.Restart());
	}

	// Job 5: a menu tutorial shows once, its frame opens the dialog it points at, and it is kept in the save.
	[Fact]
	public void Job5_QuestTutorialShownOnceAndKept()
	{
		// Leaving the tutorials unseen at max level 2 brings up the quest tutorial; the short wait
		// lets it open.
		string shown = Reach(2, seen: false) + Play.Do("wait 0.1");
		Assert.Contains("txt_tutorial_message: Quests give gold keys. See them here.", shown);
		Assert.True(Play.IsOpen("dlg_tutorial"));
		// Clicking the frame closes the tutorial and opens the dialog it points at.
		shown = Play.Do("click btn_tutorial_frame", "wait 0.5");
		Assert.Contains("dialog dlg_tutorial closed", shown);
		Assert.Contains("dialog dlg_quest opened", shown);
		Assert.Contains("quest_button", Play.Save.GetListFromSave("tutorials", "tutorial"));
		// The id stored in the save keeps the tutorial from opening after a restart.
		Assert.DoesNotContain("dlg_tutorial", Play.Restart() + Play.Do("wait 1"));
	}

	/// <summary>
	/// The collection tutorial comes at level 3 once quest_button is seen, and the skins tutorial
	/// at level 9.
	/// </summary>
	[Fact]
	public void EachMenuTutorialComesAtItsLevel()
	{
		Play.NewGame();
		Play.Save.AddData("tutorials", "tutorial", "quest_button");
		Assert.Contains("txt_tutorial_message: You found a collection part. Five parts make an item.", Play.Progress(3) + Play.Do("wait 0.1"));
		Play.NewGame();
		Assert.Contains("txt_tutorial_message: Buy skins for gold keys here.", Play.Progress(9) + Play.Do("wait 0.1"));
		// The tutorial takes Return only after this wait.
		Play.Do("wait 1");
		Assert.Contains("dialog dlg_tutorial closed", Keys("Return") + Play.Do("wait 0.1"));
		Assert.Contains("skins_button", Play.Save.GetListFromSave("tutorials", "tutorial"));
	}

	// Job 5: a win from level 10 on shows the key-inside tutorial once, at that level's key marker; markers only on levels holding gold keys.
	[Fact]
	public void KeyInsideTutorialPointsAtTheLevelsKeyMarker()
	{
		Reach(10);
		// The logic file is decrypted with the same key it is re-encrypted with, and only level
		// 3's goldkey_inside flag is turned from 1 to 0.
		string logic = Path.Combine(Play.DataPath, "StreamingAssets", "logic.data"), key = "ENCRYPTION_KEY_PLACEHOLDER";
		File.WriteAllText(logic, Common.DataProtection.Encrypt(Common.DataProtection.Decrypt(File.ReadAllText(logic), key).Replace("<level3><goldkey_inside>1", "<level3><goldkey_inside>0"), key));
		Play.Restart();
		// After the restart level 3 has no key marker while level 10 keeps one, so markers follow
		// the flag.
		Assert.True(GameObject.Find("btn_lvl_key_3") == null && GameObject.Find("btn_lvl_key_10") != null);
		Play.StartLevel(10);
		// The win is reached by entering #EndLevel, then Return, then a wait long enough to be
		// back in the menu.
		Assert.Contains("txt_tutorial_message: This level still hides a gold key.", Play.Do("enter #EndLevel", "wait 2", "press Return", "wait 5"));
		// Only x and y are compared, so the frame must sit on the marker in 2D.
		Assert.Equal((Vector2)GameObject.Find("btn_lvl_key_10").transform.position, (Vector2)GameObject.Find("btn_tutorial_frame").transform.position);
		Play.Do("press Return", "wait 1");
		Assert.Contains("key_inside_level", Play.Save.GetListFromSave("tutorials", "tutorial"));
		Play.Restart();
		Play.StartLevel(11);
		// Once key_inside_level is saved, a later win shows no tutorial.
		Assert.DoesNotContain("dlg_tutorial", Play.Do("enter #EndLevel", "wait 2", "press Return", "wait 5"));
	}

	// Job 9: the menu's pause rows open their dialogs; Cancel steps back one dialog at a time; Resume closes the pause.
	[Fact]
	public void Job9_MenuPauseRowsOpenTheirDialogs()
	{
		Reach(1);
		string shown = Keys("Escape");
		// The menu pause has six rows in this order.
		Assert.Contains("txt_pause_row: Resume\ntxt_pause_row: Profile\ntxt_pause_row: Support\ntxt_pause_row: Audio\ntxt_pause_row: Controls\ntxt_pause_row: Quit", shown);
		string[] dialogs = { "dlg_profile", "dlg_support", "dlg_audio", "dlg_control" };
		// Escape brings back the pause with the last row still selected, so each DownArrow reaches
		// the next row's dialog in turn.
		foreach (string dialog in dialogs)
		{
			Assert.Contains("dialog " + dialog + " opened", Keys("DownArrow", "Return"));
			Assert.Contains("dialog " + dialog + " closed", Keys("Escape"));
			Assert.True(Play.IsOpen("dlg_pause"));
		}
		shown = Keys("DownArrow", "Return");
		Assert.Contains("txt_universal_message: Quit the game?", shown);
		Assert.Contains("txt_universal_right: Quit", shown);
		// The left button cancels the quit.
		Assert.Contains("dialog dlg_universal closed", Play.Do("click btn_universal_left"));
		// DownArrow from Quit wraps to Resume, which closes the pause, and the menu stays.
		Assert.Contains("dialog dlg_pause closed", Keys("DownArrow", "Return"));
		Assert.Equal("menu", Scene);
	}

	/// <summary>
	/// In a level the pause has five rows; Restart reloads the level and Menu leaves it.
	/// </summary>
	[Fact]
	public void LevelPauseRowsRestartAndLeave()
	{
		Reach(1);
		Play.StartLevel(1);
		// Inside a level, Return opens the pause.
		string shown = Keys("Return");
		Assert.Contains("txt_pause_row: Resume\ntxt_pause_row: Restart\ntxt_pause_row: Audio\ntxt_pause_row: Controls\ntxt_pause_row: Menu", shown);
		Assert.Contains("dialog dlg_audio closed", Play.Do("click Audio", "click btn_audio_back"));
		Assert.Contains("dialog dlg_control opened", Play.Do("click Controls"));
		Assert.Contains("txt_control_row: Jump (W)", Play.Do("click Keyboard"));
		// Two Escapes close the keyboard rows and the controls dialog, then Resume closes the
		// pause.
		Assert.Contains("dialog dlg_pause closed", Keys("Escape", "Escape") + Play.Do("click Resume"));
		shown = Keys("Escape") + Play.Do("click Restart", "wait 3");
		Assert.Contains("scene: loading", shown);
		Assert.Equal("level", Scene);
		Assert.False(Play.IsOpen("dlg_pause"));
		// UpArrow from Resume wraps to Menu, the last row.
		Keys("Escape", "UpArrow", "Return");
		Play.Do("wait 3");
		Assert.Equal("menu", Scene);
	}

	// Job 10: volumes changed by keys reach the tagged sources and are kept in the save.
	[Fact]
	public void Job10_VolumeByKeysFollowsAndIsKept()
	{
		Reach(1);
		// Three DownArrows from Resume reach Audio, the fourth row.
		Assert.Contains("dialog dlg_audio opened", Keys("Escape", "DownArrow", "DownArrow", "DownArrow", "Return"));
		// One LeftArrow on the sound row gives sound 0.7 and plays aud_jump, while musik stays
		// 0.8.
		string shown = Keys("DownArrow", "LeftArrow");
		Assert.Contains("sound: aud_jump", shown);
		Assert.Contains("volume: sound 0.7, musik 0.8", shown);
		// Three RightArrows on the musik row from 0.8 end at 1.
		shown = Keys("DownArrow", "RightArrow", "RightArrow", "RightArrow");
		Assert.Contains("volume: sound 0.7, musik 1", shown);
		Keys("Escape");
		// The value is parsed and compared to 3 decimals.
		Assert.Equal(0.7f, float.Parse(Saved("settings", "sound")), 3);
		Assert.Contains("volume: sound 0.7, musik 1", Play.Restart());
	}

	/// <summary>
	/// Scrollbars set volumes directly; the Back row closes and saves; the level's music uses the
	/// saved value.
	/// </summary>
	[Fact]
	public void AudioScrollbarsAndBackRowSaveForTheLevelToo()
	{
		Reach(1);
		Keys("Escape", "DownArrow", "DownArrow", "DownArrow", "Return");
		// The dialog opens on a row where LeftArrow changes no volume.
		Assert.DoesNotContain("volume", Keys("LeftArrow"));
		Play.Do("scroll scr_audio_musik 0.25", "scroll scr_audio_sound 0.3");
		// Return on the selected row closes the dialog, and the save then holds the scrolled
		// values.
		Assert.Contains("dialog dlg_audio closed", Keys("Return"));
		Assert.Equal("0.25", Saved("settings", "musik"));
		Keys("Escape");
		Assert.Contains("volume: sound 0.3, musik 0.25", Play.StartLevel(1));
		// The level theme source plays at the saved musik volume.
		Assert.Equal(0.25f, Play.Get<AudioSource>("aud_level_theme").volume);
	}

	// Job 11: a key rebound with a click on its row and a press, saved, is the one the game then answers to.
	[Fact]
	public void Job11_RebindJumpAndTheMenuAnswersToTheNewKey()
	{
		Reach(1);
		Assert.Contains("txt_control_row: Jump (W)", ControlRows());
		// Clicking a row empties its key and waits for the next press.
		Assert.Contains("txt_control_row: Jump ()", Play.Do("click Jump (W)"));
		Assert.Contains("txt_control_row: Jump (Space)", Keys("Space"));
		Play.Do("click Save", "wait 0.2");
		Assert.Equal("Space", Saved("settings", "Jump_key"));
		Assert.Contains("dialog dlg_pause closed", Keys("Escape", "Escape"));
		// After the save W no longer starts a level, and Space does.
		Assert.DoesNotContain("scene", Keys("W") + Play.Do("wait 1"));
		Assert.Contains("scene: loading", Keys("Space"));
	}

	/// <summary>
	/// A key held by another action is refused; Default restores W and Q; the gamepad rows follow
	/// the same rules.
	/// </summary>
	[Fact]
	public void ControlsRefuseKeysInUseAndKeepDefaultsAndGamepad()
	{
		Reach(1);
		ControlRows();
		Play.Do("click Jump (W)");
		// Q belongs to Use, so it is refused and Jump keeps W.
		Assert.Contains("txt_control_row: Jump (W)", Keys("Q"));
		Assert.Contains("txt_control_row: Jump (RightShift)", Play.Do("click Jump (W)") + Keys("RightShift"));
		// Use may take W once Jump has moved to RightShift.
		Assert.Contains("txt_control_row: Use (W)", Play.Do("click Use (Q)") + Keys("W"));
		Play.Do("click Save", "wait 0.2");
		Assert.Equal("RightShift", Saved("settings", "Jump_key"));
		Assert.Equal("W", Saved("settings", "Use_key"));
		Assert.Contains("txt_control_row: Jump (RightShift)", Play.Restart() + ControlRows());
		Assert.Contains("txt_control_row: Jump (W)", Play.Do("click Default"));
		Play.Do("click Save", "wait 0.2");
		Assert.Equal("W", Saved("settings", "Jump_key"));
		Assert.Equal("Q", Saved("settings", "Use_key"));

		// Gamepad: a button or an axis direction, refused when another action has it.
		Keys("Escape", "Escape");
		Assert.Contains("txt_control_row: Jump (joystick button 1)", ControlRows(true));
		Play.Do("click Jump (joystick button 1)");
		Assert.Contains("txt_control_row: Jump (joystick button 3)", Keys("joystick button 3"));
		Play.Do("click Use (joystick button 0)");
		// Button 3 now belongs to Jump, so Use keeps button 0.
		Assert.Contains("txt_control_row: Use (joystick button 0)", Keys("joystick button 3"));
		Play.Do("click Left (joystick axis1-)");
		// The axis is pushed to −1 and then released, and it is stored with its direction as
		// "joystick axis5-".
		Assert.Contains("txt_control_row: Left (joystick axis5-)", Play.Do("axis joystick axis5 -1", "axis joystick axis5 0"));
		Play.Do("click Save", "wait 0.2");
		Assert.Equal("joystick axis5-", Saved("settings", "Left_control"));
		Keys("Escape", "Escape");
		// The rebound gamepad button starts the level.
		Assert.Contains("scene: loading", Keys("joystick button 3"));
	}

	// Job 12: support → credits roll from the strings, faster while Jump is held; Cancel closes credits, then support.
	[Fact]
	public void Job12_CreditsRollFasterWhileJumpIsHeld()
	{
		Reach(1);
		// Support is the third row, two DownArrows below Resume.
		Assert.Contains("txt_support_row: Back\ntxt_support_row: Credits", Keys("Escape", "DownArrow", "DownArrow", "Return"));
		string shown = Keys("DownArrow", "Return");
		Assert.Contains("dialog dlg_credits opened", shown);
		Assert.Contains("txt_credits_row_0: Credits\ntxt_credits_row_1: Game design, art and code\ntxt_credits_row_2: The development team\ntxt_credits_row_3: Thank you for playing", shown);
		// allRows is the moving content, so its anchored y measures how far the credits rolled.
		RectTransform rows = Play.Get<DialogCredits>("dlg_credits").allRows;
		float y = rows.anchoredPosition.y;
		Play.Do("wait 1");
		float slow = rows.anchoredPosition.y - y;
		y = rows.anchoredPosition.y;
		Play.Do("hold W", "wait 1");
		float fast = rows.anchoredPosition.y - y;
		Play.Do("release W");
		// The roll must pass 50 units in one second, and move more than twice as far while W
		// (Jump) is held.
		Assert.True(slow > 50f && fast > 2f * slow, slow + " then " + fast);
		Assert.Contains("dialog dlg_credits closed", Keys("Escape"));
		Assert.True(Play.IsOpen("dlg_support"));
		Assert.Contains("dialog dlg_support closed", Keys("Escape"));
		Assert.True(Play.IsOpen("dlg_pause"));
	}

	/// <summary>
	/// The roll starts over past its last row and resets when closed; Use or Return closes it.
	/// </summary>
	[Fact]
	public void CreditsStartOverAfterTheLastRowAndCloseWithUseOrEnter()
	{
		Reach(1);
		Keys("Escape", "DownArrow", "DownArrow", "Return", "DownArrow", "Return");
		RectTransform rows = Play.Get<DialogCredits>("dlg_credits").allRows;
		Play.Do("hold W", "wait 4", "release W");
		// After 4 seconds of fast rolling the position is below 600, so the roll started over
		// rather than growing on.
		Assert.True(rows.anchoredPosition.y < 600f, "rolled to " + rows.anchoredPosition.y);
		Assert.True(Play.IsOpen("dlg_credits"));
		Assert.Contains("dialog dlg_credits closed", Keys("Q"));
		// Closing the credits sets the rows back to 0.
		Assert.Equal(0f, rows.anchoredPosition.y);
		// The Credits row is still selected, so Return reopens the credits.
		Assert.Contains("dialog dlg_credits opened", Keys("Return"));
		Assert.Contains("dialog dlg_credits closed", Keys("Return"));
		Assert.Contains("dialog dlg_support closed", Keys("UpArrow", "Return"));
	}

	// Job 13: the menu's cheats add gold keys and unlock the next section.
	[Fact]
	public void Job13_CheatsAddKeysAndUnlockTheNextSection()
	{
		Play.NewGame();
		Assert.Contains("btn_cheat_goldkey: +10 keys", Play.Do("click btn_cheats"));
		Assert.Contains("txt_panel_goldkey_count: 10", Play.Do("click btn_cheat_goldkey"));
		// The section cheat opens levels 1 to 16 and world 2 without spending the 10 keys; the
		// wait covers the rebuild.
		string shown = Play.Do("click btn_cheat_section", "wait 3");
		Assert.Contains("levels: 60 buttons, open 1-16, keys 1-60, locked worlds 3 4", shown);
		Assert.Contains("txt_panel_goldkey_count: 10", shown);
		Assert.Equal("True", Saved("world2", "world_unlock"));
	}

	/// <summary>
	/// A cheat win with 2 stars updates the save and Steam, the Steam reset clears the stats, and
	/// at level 46 the section cheat opens every level.
	/// </summary>
	[Fact]
	public void CheatsWinWithStarsUnlockTheLastSectionAndResetSteam()
	{
		Reach(1);
		Play.StartLevel(1);
		Play.Do("click btn_cheats");
		// In a level, the two-star win cheat stores 2 stars for level 1 and moves max_level to 2.
		Assert.Contains("win stars 2", Play.Do("click btn_cheat_win_2"));
		Assert.Equal("2", Saved("level1", "stars_count"));
		Assert.Equal("2", Saved("player_info", "max_level"));
		int wins;
		Assert.True(SteamUserStats.GetStat("m_nWinLevels", out wins) && wins == 1);
		Play.Do("click btn_cheats");
		// After the reset the Steam output reads "steam: none".
		Assert.Contains("steam: none", Play.Do("click btn_cheat_steam_reset"));

		Reach(46);
		Play.Do("click btn_cheats");
		string shown = Play.Do("click btn_cheat_section", "wait 3");
		Assert.Contains("levels: 60 buttons, open 1-60", shown);
		Assert.DoesNotContain("locked worlds", shown);
		// With all 60 levels open, max_level becomes 61, one past the last level.
		Assert.Equal("61", Saved("player_info", "max_level"));
	}
}
