using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Jobs 14-22: the levels, played from the menu with typed commands (layouts: level 1 and 2 of the shipped data).
public class LevelTests
{
	static string Level(int number, int keys = 0)
	{
		Play.NewGame();
		// Progress is set only when it differs from a new game, and an open tutorial is closed so
		// keys reach the level.
		if (number > 1 || keys > 0) Play.Progress(number, keys);
		if (Play.IsOpen("dlg_tutorial")) Play.Do("press Return", "wait 1");
		return Play.StartLevel(number);
	}

	// What the host prints now for one of its lines ("player", "level", "things", "places", a text).
	static string See(string key)
	{
		// Takes the last matching line, so the value printed latest wins. It gives null when the
		// key is not printed at all.
		string line = Play.Do("look").Split('\n').LastOrDefault(l => l.StartsWith(key + ": "));
		return line == null ? null : line.Substring(key.Length + 2);
	}

	// The player's position from its printed line.
	static Vector2 Pos()
	{
		Match m = Regex.Match(See("player"), @"position \(([-\d.]+), ([-\d.]+)\)");
		// Parsed with the invariant culture so the decimal point reads the same on any machine.
		return new Vector2(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture));
	}

	// An object of the level's field (active or not) is on screen.
	static bool Shown(string path)
	{
		Transform tr = GameObject.Find("obj_field_game").transform.Find(path);
		// A part that exists but is inactive in the hierarchy counts as not shown.
		return tr != null && tr.gameObject.activeInHierarchy;
	}

	static string Save(string group, string key)
	{
		return Play.Save.GetValueFromSave(group, key);
	}

	static string Sprite(string path)
	{
		return GameObject.Find("obj_field_game").transform.Find(path).GetComponent<SpriteRenderer>().sprite.name;
	}

	// Job 14: level 1 is built from its data: field, tutorial banners, level number, the player at the start, the blackout gone.
	[Fact]
	public void Level1IsBuiltFromItsData()
	{
		string shown = Level(1);
		Assert.Equal("level", SceneManager.GetActiveScene().name);
		Assert.Contains("txt_panel_level: Level 1", shown);
		Assert.Contains("txt_second_banner: LeftArrow / RightArrow", shown);
		Assert.Contains("txt_second_banner: W", shown);
		Assert.Contains("txt_second_banner: Q", shown);
		Assert.Equal("element_5_3 Item1 allSprDefault_7, element_7_3 Item2 allSprDefault_4, element_9_3 Item3 allSprDefault_2, element_11_3 Item4 item_4, element_13_2 Destructible, element_13_3 Destructible, element_16_3 Almanac, element_18_3 Collection, element_17_3 Goldkey", See("things"));
		Assert.Equal("element_3_4 Die, element_19_3 EndLevel", See("places"));
		Assert.StartsWith("parts skull, position (1.28, -3.84)", See("player"));
		Assert.Null(GameObject.Find("obj_blackout"));
	}

	// Job 14: borders where the ground ends, covers on top, the skin's sprites, walls, box, second plan, colliders, keys from logic, hints and panels from level 2.
	[Fact]
	public void LevelBuildRules()
	{
		Level(1);
		Assert.False(Shown("element_1_4/element_1_4_left"));
		Assert.False(Shown("element_1_4/element_1_4_right"));
		Assert.True(Shown("element_2_4/element_2_4_right"));
		Assert.True(Shown("element_0_4/element_0_4_left"));
		Assert.True(Shown("element_1_4/element_1_4_cover"));
		Assert.False(Shown("element_1_4/element_1_4_up"));
		Assert.True(Shown("element_1_4/element_1_4_down"));
		Assert.False(Shown("element_13_2/element_13_2_down"));
		Assert.True(Shown("element_13_2/element_13_2_up"));
		Assert.Equal("allSprDefault_7", Sprite("element_5_3/body_1"));
		Assert.Equal("allSprDefault_0", Sprite("element_7_3/hand_2"));
		Assert.Equal("allSprDefault_8", GameObject.Find("player/player_center/skull/head").GetComponent<SpriteRenderer>().sprite.name);
		Assert.True(Shown("element_0_3") && Shown("element_20_3") && Shown("element_15_3") && Shown("element_second_plan_8_1"));
		Assert.Equal("GroundCollider", GameObject.Find("ground_line_0_4").tag);
		Assert.Equal(26.24f, GameObject.Find("obj_border_right").transform.position.x, 2);
		Assert.Equal("use dim, trail allTexturesFx_0, camera (6.47, -1.76)", See("level")); // no hint button, no stars on level 1

		Level(2);
		Assert.Contains("element_28_3 Goldkey, element_27_4 Goldkey", See("things"));
		Assert.Equal("0", See("txt_panel_price"));
		Assert.StartsWith("use dim, stars 3, hint button,", See("level"));
		Assert.True(Shown("element_hint_22") && !Shown("element_hint_0/hint_get_item_1_sing"));
		Assert.StartsWith("spr_banner_art_", Sprite("element_second_plan_4_2/second_banner_icon"));
	}

	// Job 15: the player walks both ways, facing the way it walks, and takes a body.
	[Fact]
	public void PlayerWalksAndTakesABody()
	{
		Level(1);
		Play.Do("hold RightArrow", "wait 0.5");
		// Walking speed is 3 either way. After 0.5 s from 1.28 that passes 2.5.
		Assert.Contains("velocity (3, 0), facing right", See("player"));
		Assert.True(Pos().x > 2.5f);
		Play.Do("release RightArrow", "hold LeftArrow", "wait 0.2");
		Assert.Contains("velocity (-3, 0), facing left", See("player"));
		Assert.True(Pos().x < 2.3f);
		Play.Do("release LeftArrow", "enter element_5_3", "press Q");
		Assert.StartsWith("parts skull body,", See("player"));
		Assert.DoesNotContain("Item1", See("things"));
	}

	// Job 15: with the hands its box overlaps the wall it stands at: it walks away from it; the wall still stops a walk into it.
	[Fact]
	public void PlayerWalksAwayFromAWallItOverlaps()
	{
		Level(1);
		// Walking left for 1 s puts the player against the wall before it takes body and hands.
		// The wider box then overlaps that wall.
		Play.Do("hold LeftArrow", "wait 1", "release LeftArrow", "enter element_5_3", "press Q", "enter element_7_3", "press Q");
		float wall = Pos().x;
		Play.Do("hold RightArrow", "wait 1", "release RightArrow");
		Assert.True(Pos().x > wall + 2f);
		Play.Do("hold LeftArrow", "wait 3");
		Assert.True(Pos().x >= wall);
	}

	// Job 15: body first, then hands, feet and a tool (refused before); the collider set, the parts shown, the Use indicator; jumps only from the ground.
	[Fact]
	public void PlayerTakesPartsInOrderAndJumpsFromTheGround()
	{
		Level(1);
		// Without a body, hands, feet and tool are refused: Q changes nothing and Use stays dim.
		Play.Do("enter element_7_3", "enter element_9_3", "enter element_11_3");
		Assert.StartsWith("use dim", See("level"));
		Play.Do("press Q");
		Assert.StartsWith("parts skull,", See("player"));
		Play.Do("enter element_5_3");
		Assert.StartsWith("use lit", See("level"));
		string[] parts = { "body", "body hands", "body hands feet", "body hands feet tool4" };
		string[] colliders = { "head_body", "head_body_hand", "head_body_hand_foot", "head_body_hand_foot" };
		for (int i = 0; i < 4; i++)
		{
			Play.Do("press Q");
			Assert.StartsWith("parts skull " + parts[i] + ",", See("player"));
			Assert.NotNull(GameObject.Find("player_collider_" + colliders[i]));
			// Exactly one box collider stays at each step. The tool keeps the collider of the
			// feet.
			Assert.Single(GameObject.Find("player_colliders").GetComponentsInChildren<BoxCollider2D>());
		}
		Assert.NotNull(GameObject.Find("player/player_center/spine/ribs/bodys"));
		Assert.NotNull(GameObject.Find("player/player_center/spine/ribs/hands"));
		Assert.NotNull(GameObject.Find("player/player_center/spine/ribs/foots"));
		Assert.NotNull(GameObject.Find("player_item/item_4_hand"));
		Assert.StartsWith("use lit", See("level"));

		float ground = Pos().y;
		Play.Do("press W");
		Assert.Contains("velocity (0, 9)", See("player"));
		// The second W is pressed in the air and must not restart the jump.
		Play.Do("wait 0.1", "press W");
		Assert.True(Pos().y > ground + 1f);
		Assert.DoesNotContain("velocity (0, 9)", See("player"));
		Play.Do("wait 1");
		// After 1 s the player is back at the same height to two decimals.
		Assert.Equal(ground, Pos().y, 2);
	}

	// Job 15: with the shovel, Use and the tool sent into the block break it: borders shown, the ground colliders rebuilt so the player walks through.
	[Fact]
	public void ShovelBreaksABlock()
	{
		Level(1);
		Play.Do("enter element_5_3", "press Q", "enter element_7_3", "press Q", "enter element_11_3", "press Q", "wait 0.1");
		// The tool alone, without Use, leaves the block in place, so walking right for 6 s stops
		// short of x 16.
		Play.Do("tool element_13_3");
		Assert.Contains("element_13_3 Destructible", See("things"));
		Play.Do("hold RightArrow", "wait 6");
		Assert.True(Pos().x < 16f);
		string shown = Play.Do("press Q", "tool element_13_3");
		Assert.Contains("sound: aud_destructable", shown);
		Assert.DoesNotContain("element_13_3", See("things"));
		Assert.True(Shown("element_13_2/element_13_2_down"));
		Play.Do("hold RightArrow", "wait 1");
		Assert.True(Pos().x > 17f);
	}

	// Job 16: thorns scatter the parts around the player; lava kills.
	[Fact]
	public void ThornsScatterAndLavaKills()
	{
		Level(2);
		Play.Do("enter element_3_4", "press Q", "enter element_5_4", "press Q");
		string shown = Play.Do("enter element_19_4");
		Assert.Contains("sound: aud_fell_down", shown);
		Assert.StartsWith("parts skull,", See("player"));
		Assert.Contains("element_32_6_1 Item1 allSprDefault_7, element_32_6_2 Item2 allSprDefault_4", See("things"));
		Assert.Contains("dialog dlg_fail opened", Play.Do("enter element_25_5"));
		Assert.Null(GameObject.Find("player_center"));
	}

	// Job 16: a hard landing scatters only above the speed limit and outside a NotDispersal zone.
	[Fact]
	public void HardLandingRules()
	{
		Level(1);
		Play.Do("enter element_5_3", "press Q");
		Collider2D ground = GameObject.Find("ground_line_0_4").GetComponent<Collider2D>();
		// A collision with zero relative velocity is below the speed limit, so the parts stay.
		GameObject.Find("player_collider_head_body").SendMessage("OnCollisionEnter2D", new Collision2D(ground, Vector2.zero));
		Play.Do("wait 0.1");
		Assert.StartsWith("parts skull body,", See("player"));
		GameObject zone = new GameObject("zone_not_dispersal");
		zone.tag = "NotDispersal";
		zone.AddComponent<BoxCollider2D>().isTrigger = true;
		Play.Do("enter zone_not_dispersal", "land");
		Assert.StartsWith("parts skull body,", See("player"));
		Play.Do("exit zone_not_dispersal", "land");
		Assert.StartsWith("parts skull,", See("player"));
		Assert.Contains("Item1", See("things"));
	}

	// Job 16: the swamp takes the feet, then the body with the rest, stuck; then the skull dies. A drop and a fall kill too.
	[Fact]
	public void SwampTakesFeetThenBodyThenKills()
	{
		Level(2, 4);
		Play.Do("enter element_3_4", "press Q", "enter element_5_4", "press Q", "enter element_7_4", "press Q");
		Assert.Contains("sound: aud_destroy_2", Play.Do("enter element_12_5"));
		Assert.StartsWith("parts skull body hands,", See("player"));
		// A part taken by the swamp stays in the level as a stuck object and is no longer listed
		// as takeable.
		Assert.Contains(GameObject.Find("element_32_6_1").GetComponentsInChildren<Transform>(), t => t.name.StartsWith("ground_8_stuck"));
		Assert.DoesNotContain("element_32_6", See("things"));
		Play.Do("enter element_12_5");
		Assert.StartsWith("parts skull,", See("player"));
		Assert.DoesNotContain("element_32_6", See("things"));
		Assert.Contains("dialog dlg_fail opened", Play.Do("enter element_12_5"));
		Play.Do("press Return");
		Assert.Contains("dialog dlg_fail opened", Play.Do("enter element_13_5_plus"));
		Play.Do("press Return");
		Assert.Contains("dialog dlg_fail opened", Play.Do("enter obj_die_down"));
	}

	// Job 16: items fall into lava (gone) or swamp (stuck, no longer takeable).
	[Fact]
	public void ItemsFallIntoLavaOrSwamp()
	{
		Level(2);
		// Each item is sent into a hazard rather than the player. Lava hides it; swamp leaves it
		// shown but untakeable. The player and the fail dialog are untouched.
		Play.Do("enter element_3_4 element_25_5", "enter element_5_4 element_12_5");
		Assert.False(Shown("element_3_4"));
		Assert.True(Shown("element_5_4"));
		Assert.DoesNotContain("element_3_4", See("things"));
		Assert.DoesNotContain("element_5_4", See("things"));
		Assert.StartsWith("parts skull,", See("player"));
		Assert.Null(GameObject.Find("dlg_fail_active"));
	}

	// Job 17: a gold key counts up on the panel; the collection part and the almanac are taken, the almanac's phrases in turn.
	[Fact]
	public void KeyCollectionAndAlmanacArePickedUp()
	{
		Level(1);
		Play.Do("enter element_17_3");
		Assert.Contains("txt_panel_goldkey_count: 1", Play.Do("wait 1"));
		// The saved key count follows the panel.
		Assert.Equal("1", Save("player_info", "goldkey_count"));
		Play.Do("enter element_18_3");
		Assert.Contains("parts = True", Save("collection_item_1", "collection_item_params"));
		string shown = Play.Do("enter element_16_3");
		Assert.Contains("dialog dlg_character opened", shown);
		Assert.Contains("txt_character_phrase: An almanac! Let me read it to you.", shown);
		Assert.Contains("txt_character_phrase: Gold keys open new worlds.", Play.Do("press Return", "wait 0.5"));
		Assert.Contains("txt_character_phrase: Collect every part of your body to get further.", Play.Do("press Return", "wait 0.5"));
		Assert.Contains("dialog dlg_character closed", Play.Do("press Return", "wait 0.5"));
		Assert.Equal("element_5_3 Item1 allSprDefault_7, element_7_3 Item2 allSprDefault_4, element_9_3 Item3 allSprDefault_2, element_11_3 Item4 item_4, element_13_2 Destructible, element_13_3 Destructible", See("things"));
	}

	// Job 17: a plain level (from 3 on) holds one gold key to take.
	[Fact]
	public void PlainLevelHoldsOneGoldKey()
	{
		Level(20);
		Assert.Equal("element_1_0 Goldkey", See("things"));
		Assert.Contains("txt_panel_goldkey_count: 1", Play.Do("enter #Goldkey", "wait 1"));
	}

	// Job 17: the collection part and the almanac stay gone on a replay and after a restart of the program; the key is back.
	[Fact]
	public void TakenCollectionAndAlmanacStayGoneOnReplay()
	{
		Level(1);
		Play.Do("enter element_18_3", "enter element_16_3", "press Return", "wait 0.5", "press Return", "wait 0.5", "press Return", "wait 0.5");
		// Only the collection part and the almanac are recorded as removed. The gold key is not,
		// so it comes back on a replay.
		Assert.Equal(new[] { "element_18_3", "element_16_3" }, Play.Save.GetListFromSave("level1", "removed_element"));
		Play.Do("press Escape", "press DownArrow", "press Return", "wait 3");
		Assert.Equal("element_5_3 Item1 allSprDefault_7, element_7_3 Item2 allSprDefault_4, element_9_3 Item3 allSprDefault_2, element_11_3 Item4 item_4, element_13_2 Destructible, element_13_3 Destructible, element_17_3 Goldkey", See("things"));
		// The restart reads the save again, so the removed elements must come from it.
		Play.Restart();
		Play.StartLevel(1);
		Assert.DoesNotContain("Collection", See("things"));
		Assert.DoesNotContain("Almanac", See("things"));
	}

	// Job 18: after a death, Continue brings the player back at the last spawn place for gold keys.
	[Fact]
	public void FailContinuesAtTheLastSpawnPlace()
	{
		Level(2, 5);
		Play.Do("enter element_3_4", "press Q", "enter element_11_5_plus");
		string shown = Play.Do("enter element_25_5");
		Assert.Contains("dialog dlg_fail opened", shown);
		// The player starts with 5 keys and Continue costs 2, so the panel shows 5 - 2 = 3
		// afterwards.
		Assert.Equal("2", See("txt_fail_respawn_goldkey_count"));
		shown = Play.Do("click btn_fail_continue", "wait 0.5");
		Assert.Contains("dialog dlg_fail closed", shown);
		Assert.Contains("txt_panel_goldkey_count: 3", shown);
		// The position is the spawn place entered before the death, not the start at x 1.28.
		Assert.StartsWith("parts skull body, position (14.08, -5.12)", See("player"));
	}

	// Job 18: without a spawn place back at the start; too few keys gives "not enough keys"; restart and menu.
	[Fact]
	public void FailRules()
	{
		Level(2, 2);
		// Two keys pay exactly one Continue, leaving 0. With no spawn place entered, the player
		// returns to the start.
		Play.Do("enter element_25_5", "press Return", "wait 0.5");
		Assert.StartsWith("parts skull, position (1.28, -5.12)", See("player"));
		Assert.Equal("0", See("txt_panel_goldkey_count"));
		Play.Do("enter element_25_5");
		// The second death with 0 keys cannot pay, so the info dialog opens over the fail dialog,
		// which stays open.
		string shown = Play.Do("press Return");
		Assert.Contains("dialog dlg_info opened", shown);
		Assert.Contains("Not enough gold keys", shown);
		Assert.True(Play.IsOpen("dlg_fail"));
		Play.Do("click btn_info_close", "wait 0.5", "enter element_3_4", "press Q", "press DownArrow", "press Return", "wait 3");
		Assert.Equal("level", SceneManager.GetActiveScene().name);
		Assert.StartsWith("parts skull,", See("player"));
		Assert.Contains("element_3_4 Item1", See("things"));
		Play.Do("enter element_25_5", "press DownArrow", "press DownArrow", "press Return", "wait 3");
		Assert.Equal("menu", SceneManager.GetActiveScene().name);
	}

	// Job 19 (issue 10): Return starts level 1, the player walks, goes into the exit: three stars; back in the menu level 2 is open with its animation.
	[Fact]
	public void WinLevel1AndLevel2OpensInTheMenu()
	{
		Play.NewGame();
		Play.Do("press Return", "wait 3");
		Assert.Equal("level", SceneManager.GetActiveScene().name);
		Play.Do("hold RightArrow", "wait 0.3");
		Assert.Contains("velocity (3, 0), facing right", See("player"));
		string shown = Play.Do("release RightArrow", "enter #EndLevel");
		Assert.Contains("dialog dlg_win opened", shown);
		Assert.Contains("win stars 3", See("level"));
		Assert.Equal("3", See("txt_win_reward_count"));
		shown = Play.Do("wait 2", "press Return", "wait 2.6");
		Assert.Contains("open 1-2, stars 1:3", shown);
		Assert.Contains("mark shown: fx_unlock_level", shown);
		Assert.Equal("2", Save("player_info", "max_level"));
		Assert.Equal("3", Save("player_info", "goldkey_count"));
	}

	// Job 19: stars from the timer, reward keys only for new stars, the next level opened.
	[Fact]
	public void WinStarsFromTheTimerRewardOnlyNewStars()
	{
		Level(2);
		// 31 s is past the 30 s target for three stars, so this run earns 2.
		Play.Do("wait 31");
		Play.Do("enter element_29_4");
		Assert.Contains("win stars 2", See("level"));
		Assert.Equal("0:30", See("txt_win_time_target"));
		Assert.StartsWith("0:3", See("txt_win_time_current"));
		Assert.Equal("3", See("txt_win_reward_count"));
		Assert.Equal("3", Save("player_info", "goldkey_count"));
		Assert.Equal("3", Save("player_info", "max_level"));
		Play.Do("wait 2", "click btn_win_restart", "wait 3");
		Play.Do("enter element_29_4");
		Assert.Contains("win stars 3", See("level"));
		Assert.Equal("3", See("txt_win_reward_count"));
		Play.Do("wait 2", "press DownArrow", "press Return", "wait 3");
		Play.Do("enter element_29_4");
		Assert.Contains("win stars 3", See("level"));
		// A third win with the same 3 stars pays nothing. The keys stay at 3 + 3 = 6.
		Assert.Equal("0", See("txt_win_reward_count"));
		Assert.Equal("6", Save("player_info", "goldkey_count"));
		Assert.Equal("3", Save("level2", "stars_count"));
	}

	// Job 20: the first hint is free, the arrow points at it, done when the player does it; the next costs keys, then "not enough keys".
	[Fact]
	public void HintsFirstFreeThenForKeys()
	{
		Level(2, 3);
		// Hints are asked for with RightControl because the HUD button cannot be clicked.
		Assert.Contains("btn_hint is not clickable", Play.Do("click btn_hint")); // the HUD's buttons stay off, as GameController leaves them
		string shown = Play.Do("press RightControl");
		Assert.Contains("mark shown: element_hint_0/hint_get_item_1_sing", shown);
		// The first hint is free, so the 3 keys stay. The second costs those 3, leaving 0, and the
		// third is refused.
		Assert.Equal("3", Save("player_info", "goldkey_count"));
		Vector3 to = GameObject.Find("element_hint_0").transform.position - GameObject.Find("spr_hint_arrow").transform.position;
		double pointed = double.Parse(Regex.Match(See("level"), @"hint arrow angle (\d+)").Groups[1].Value) * System.Math.PI / 180;
		// IEEERemainder wraps the angle difference into -pi to pi, so 359 degrees and -1 degree
		// compare equal. The tolerance is 0.01 rad.
		Assert.True(System.Math.Abs(System.Math.IEEERemainder(pointed - System.Math.Atan2(to.y, to.x), 2 * System.Math.PI)) < 0.01);
		shown = Play.Do("enter element_3_4", "press Q");
		Assert.Contains("mark hidden: element_hint_0/hint_get_item_1_sing", shown);
		Assert.Contains("txt_panel_price: 3", shown);
		Assert.Contains("hint button", See("level"));
		Assert.Contains("mark shown: element_hint_1/hint_get_item_2_sing", Play.Do("press RightControl"));
		Assert.Equal("0", Save("player_info", "goldkey_count"));
		Play.Do("enter element_5_4", "press Q");
		shown = Play.Do("press RightControl");
		Assert.Contains("Not enough gold keys", shown);
		Assert.DoesNotContain("mark shown", shown);
	}

	// Job 20: each hint is done when the player does it; the button goes off when none is left.
	[Fact]
	public void HintButtonOffWhenAllAreDone()
	{
		Level(2);
		Play.Do("enter element_3_4", "press Q", "enter element_5_4", "press Q", "enter element_7_4", "press Q", "enter element_hint_3",
			"enter element_16_4", "press Q", "wait 0.1", "press Q", "tool element_18_4", "enter element_19_4", "enter element_hint_8");
		string[] movers = { "element_32_6_1", "element_32_6_2", "element_32_6_3", "element_32_6_4", "element_21_4" };
		int[] drops = { 10, 11, 12, 15, 16 };
		for (int i = 0; i < 5; i++) Play.Do("enter " + movers[i] + " element_hint_" + drops[i], "enter " + movers[i] + " element_hint_" + (18 + i));
		Play.Do("enter element_24_4 element_hint_17", "enter element_32_6_1", "press Q", "enter element_32_6_2", "press Q", "enter element_21_4", "press Q",
			"wait 0.1", "press Q", "tool element_22_4", "enter element_32_6_3", "press Q", "enter element_12_5");
		Assert.Contains("hint button,", See("level"));
		Play.Do("enter element_12_5");
		// The button goes off only once the last hint place has been entered.
		Assert.Contains("hint button off", See("level"));
		Assert.DoesNotContain("HINT_", See("places"));
	}

	// Job 21: the timer runs from level 2, stops while a dialog is open, and takes the stars away.
	[Fact]
	public void TimerRunsAndPausesInDialogs()
	{
		Level(2);
		string before = See("txt_stars_timer");
		Play.Do("wait 2");
		Assert.NotEqual(before, See("txt_stars_timer"));
		Assert.Contains("dialog dlg_pause opened", Play.Do("press Escape"));
		before = See("txt_stars_timer");
		Play.Do("wait 3");
		// With the pause dialog open, 3 s pass without the timer moving.
		Assert.Equal(before, See("txt_stars_timer"));
		Play.Do("press Escape", "wait 2");
		Assert.NotEqual(before, See("txt_stars_timer"));
		Play.Do("wait 30");
		// The timer has run about 2 + 2 + 30 = 34 s, past the 30 s for three stars. The 3 s in the
		// pause do not count.
		Assert.Contains("stars 2", See("level"));
		Play.Do("wait 30");
		Assert.Contains("stars 1", See("level"));
	}

	// Job 21: a star time written with a decimal point counts the same on a machine that writes decimals with a comma.
	[Fact]
	public void StarTimeWithAPointInACommaLocale()
	{
		Play.NewGame();
		string logic = System.IO.Path.Combine(Play.DataPath, "StreamingAssets", "logic.data"), key = "ENCRYPTION_KEY_PLACEHOLDER";
		// The third-star time becomes 2.5 s. After 4 s that gives 2 stars only if 2.5 is read as
		// two and a half; a comma locale misreading it as 25 would still give 3. The edited file
		// stays written.
		string xml = Common.DataProtection.Decrypt(System.IO.File.ReadAllText(logic), key).Replace("<time_stars_3>30</time_stars_3>", "<time_stars_3>2.5</time_stars_3>");
		System.IO.File.WriteAllText(logic, Common.DataProtection.Encrypt(xml, key));
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		CultureInfo.CurrentCulture = comma;
		try
		{
			Play.Progress(2);
			if (Play.IsOpen("dlg_tutorial")) Play.Do("press Return", "wait 1");
			Play.StartLevel(2);
			Play.Do("wait 4");
			Assert.Contains("stars 2", See("level"));
		}
		finally
		{
			// The culture is restored even on failure so later tests parse numbers as before.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		}
	}

	// Job 22: the camera follows the player within the level, the background with parallax, stars and a moon, random ground decor.
	[Fact]
	public void CameraBackgroundAndDecor()
	{
		Level(2);
		Vector3 cam = GameObject.Find("obj_camera").transform.position;
		// The camera is held inside the level bounds, so it does not centre on the player at the
		// left edge.
		Assert.Equal(6.47f, cam.x, 2); // held inside the level while the player starts at 1.28
		Assert.Equal(-3.04f, cam.y, 2);
		Transform back = GameObject.Find("obj_background").transform;
		Assert.Equal("plane (5.18, -2.43), stars 80, moon", See("background"));
		Assert.Matches(@"^covers [1-9]\d*, torches 4, fossils 0$", See("decor"));
		Play.Do("hold RightArrow", "wait 4");
		cam = GameObject.Find("obj_camera").transform.position;
		Assert.True(cam.x > 7f);
		// Once past the bounds the camera follows the player to the nearest unit.
		Assert.Equal(Pos().x, cam.x, 0);
		// The background moves at 0.8 of the camera's x.
		Assert.Equal(cam.x * 0.8f, back.position.x, 2);
		for (int x = 0; x < 4; x++) Assert.StartsWith("torch_", GameObject.Find("element_" + x + "_5_plus").GetComponent<SpriteRenderer>().sprite.name);
		GroundCoverManager[] covers = GameObject.Find("obj_field_game").GetComponentsInChildren<GroundCoverManager>();
		Assert.NotEmpty(covers);
		foreach (GroundCoverManager cover in covers)
		{
			Assert.Matches(@"^ground_\d+_cover_extra_\d$", cover.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
			Assert.Equal(0.64f, cover.transform.localPosition.y, 2);
		}
	}
}
