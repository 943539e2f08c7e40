/*
 * Builds template GameObjects through Engine.Prefab and caches them by name, so each template is
 * made once and shared. P is the single builder every helper goes through: it adds a sprite named
 * like the object, sets the tag, then runs an optional build step that adds child parts, boxes and
 * components. Fill hands the templates to GameController's fields, while Tool and Background serve
 * PlayerController and BackgroundGenerate. Because the cache is keyed only by name, the tag and
 * build step of the first call for a name are the ones that stick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The prefab assets the level's scripts instantiate (Unity's prefab files): made once outside every scene, with blank art.
public static class LevelPrefabs
{
	/// <summary>
	/// Prefab name to template; an entry whose object has been destroyed compares equal to null and
	/// is rebuilt.
	/// </summary>
	static Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();

	// GameController's prefabs, as its scene file sets them.
	public static void Fill(GameController game)
	{
		// Tagged GroundCollider, the tag Game.Land looks for when no ground is named.
		game.prfGroundPolygon = P("ground_polygon", "GroundCollider", g => Scene.Add<PolygonCollider2D>(g));
		game.prfGround1 = Ground("ground_1", true);
		// The lava child's trigger box is tagged Die, so LevelScene.Places lists it.
		game.prfGround2 = P("ground_2", null, g => Trigger(Part(g, "lava", "Die")));
		game.prfGround4 = Ground("ground_4", true);
		// The three Destructible tags all match LevelScene.Things' prefix check, so every
		// breakable ground is listed.
		game.prfGround5 = Ground("ground_5", false, "Destructible");
		game.prfGround6 = Ground("ground_6", false, "Destructible3");
		game.prfGround7 = Ground("ground_7", true);
		game.prfGround8 = Ground("ground_8", false, null, g => Trigger(Part(g, "swamp", "Viscous")));
		game.prfGround10 = Ground("ground_10");
		game.prfGround11 = Ground("ground_11", false, "Destructible2");
		game.prfGround12 = Ground("ground_12");
		game.prfTorch = Extra("torch");
		// The spawn place sits 1.28 (one tile) above the ground piece.
		game.prfGroundRespawn = P("ground_respawn", null, g => Trigger(Scene.At(Part(g, "respawn_place", "SpawnPlace"), 0f, 1.28f)));
		game.prfToxicDrop = P("toxic_drop", "DieOnlyPlayer", g => Box(g, 0.4f, 0.4f, true));
		game.prfGround1CoverExtra = Cover("ground_1_cover_extra");
		game.prfGround4Fossil = Extra("fossil");
		game.prfGround4CoverExtra = Cover("ground_4_cover_extra");
		game.prfGround7CoverExtra = Cover("ground_7_cover_extra");
		game.prfGround8Stuck = P("ground_8_stuck");
		game.prfGround10Extra = Extra("ground_10_extra");
		// Doors are tagged EndLevel, which "#EndLevel" finds in Game.FindObj.
		game.prfDoor1 = P("door_1", "EndLevel", Trigger);
		game.prfDoor2 = P("door_2", "EndLevel", Trigger);
		game.prfDoor3 = P("door_3", "EndLevel", Trigger);
		game.prfDoor4 = P("door_4", "EndLevel", Trigger);
		// The Rigidbody2D keeps the box out of PlayerBody.Solid, so the player's own movement
		// never stands on it; its solid box sits 0.04 low.
		game.prfBox1 = P("box_1", "Box1", g => { Box(g, 1.2f, 1.2f, false, -0.04f); Scene.Add<Rigidbody2D>(g); });
		// Only the innermost thorns_collider carries the Scatter tag and the trigger box.
		game.prfHazard1 = P("hazard_1", null, g => Box(Part(Part(g, "thorns"), "thorns_collider", "Scatter"), 1.2f, 0.5f, true));
		game.prfItem1 = Item(1, "body_1", "body_2", "body_3");
		game.prfItem2 = Item(2, "hand_1_2", "hand_1_3", "hand_1_4", "hand_2_2", "hand_2_3", "hand_2");
		game.prfItem3 = Item(3, "foot_1_1", "foot_1_2", "foot_1_3", "foot_2_1", "foot_2_2", "foot_2_3");
		// Items 4 and 5 carry no body parts; they are the tools matched by Tool(4) and Tool(5).
		game.prfItem4 = Item(4);
		game.prfItem5 = Item(5);
		game.prfKey1 = P("key_1", "Goldkey", Trigger);
		game.prfCollection1 = P("collection_1", "Collection", g => { Trigger(g); Part(g, "collection_center"); });
		game.prfAlmanac = P("almanac", "Almanac", Trigger);
		game.prfWall1 = Wall("wall_1");
		game.prfWall2 = Wall("wall_2");
		game.prfWall3 = Wall("wall_3");
		game.prfWall4 = Wall("wall_4");
		game.prfWall5 = Wall("wall_5");
		// A solid, thin platform box raised 0.48 within its tile.
		game.prfFly1 = P("fly_platform_1", null, g => Box(g, 1.28f, 0.32f, false, 0.48f));
		game.prfSecond_1 = Ground("second_1");
		game.prfSecond_4 = Ground("second_4");
		game.prfSecond_5 = Ground("second_5");
		game.prfSecond_7 = Ground("second_7");
		game.prfSecond_10 = Ground("second_10");
		game.prfSecond_10_2 = P("second_10_2");
		game.prfSecond_10_3 = P("second_10_3");
		game.prfSecondBanner1 = Banner(1);
		game.prfSecondBanner2 = Banner(2);
		game.prfSecondBanner3 = Banner(3);
		game.prfSecondBanner4 = Banner(4);
		game.prfSecondTree = P("second_tree_1");
		game.prfSecondTree2 = P("second_tree_2");
		game.prfSecondRockpaint = Extra("second_rockpaint");
		game.prfSecondCrystal = P("second_crystal_1");
		game.prfSecondSwampTree = P("second_swamp_tree_1");
		game.prfSecondSwampTree2 = P("second_swamp_tree_2");
		// Hints without a target get only their _sing part; ones with a target also get a trigger
		// and a HintEvent.
		game.prfHintGetItem1 = Hint("GET_ITEM_1");
		game.prfHintGetItem2 = Hint("GET_ITEM_2");
		game.prfHintGetItem3 = Hint("GET_ITEM_3");
		game.prfHintGetItem4 = Hint("GET_ITEM_4");
		game.prfHintGetItem5 = Hint("GET_ITEM_5");
		game.prfHintUseItem4 = Hint("USE_ITEM_4");
		game.prfHintUseItem5 = Hint("USE_ITEM_5");
		game.prfHintJump = Hint("JUMP", "Player");
		game.prfHintThrowItems = Hint("THROW_ITEMS", "Player");
		game.prfHintThrowItems2 = Hint("THROW_ITEMS_2");
		game.prfHintDropItem1 = Hint("DROP_ITEM_1", "Item1");
		game.prfHintDropItem2 = Hint("DROP_ITEM_2", "Item2");
		game.prfHintDropItem3 = Hint("DROP_ITEM_3", "Item3");
		game.prfHintDropItem4 = Hint("DROP_ITEM_4", "Item4");
		game.prfHintDropItem5 = Hint("DROP_ITEM_5", "Item5");
		game.prfHintMoveBox1 = Hint("MOVE_BOX_1", "Box1");
		game.prfHintStuckSwamp1 = Hint("STUCK_SWAMP_1");
		game.prfHintStuckSwamp2 = Hint("STUCK_SWAMP_2");
		game.prfHintMummy1 = Hint("MUMMY_ITEM_1", "Item1");
		game.prfHintMummy2 = Hint("MUMMY_ITEM_2", "Item2");
		game.prfHintMummy3 = Hint("MUMMY_ITEM_3", "Item3");
		game.prfHintMummy4 = Hint("MUMMY_ITEM_4", "Item4");
		game.prfHintMummy5 = Hint("MUMMY_ITEM_5", "Item5");
	}

	// The tool in hand: its box breaks blocks while the use clip switches it on.
	public static GameObject Tool(int number)
	{
		return P("item_" + number + "_hand", null, g => {
			// The box is created disabled.
			Box(g, 0.6f, 0.6f, true).enabled = false;
			ItemCollision crash = Scene.Add<ItemCollision>(g);
			crash.groundCrash = Fx("fx_ground_crash");
			crash.groundCrash2 = Fx("fx_ground_crash_2");
		});
	}

	public static void Background(BackgroundGenerate back)
	{
		back.moonList = new List<GameObject> { P("moon_1"), P("moon_2") };
		back.prfSkyStar = P("sky_star");
		back.prfSkyStar2 = P("sky_star_2");
	}

	public static GameObject Fx(string name)
	{
		return P(name, null, g => Scene.Add<ParticleSystem>(g));
	}

	public static BoxCollider2D Box(GameObject obj, float w, float h, bool trigger, float y = 0f)
	{
		// Offset is vertical only; the box stays centred horizontally on the object.
		BoxCollider2D box = Scene.Add<BoxCollider2D>(obj);
		box.size = new Vector2(w, h);
		box.offset = new Vector2(0f, y);
		box.isTrigger = trigger;
		return box;
	}

	// An object with a blank sprite.
	public static GameObject Part(GameObject parent, string name, string tag = null)
	{
		// The child and its sprite share one name, so "lava" gets the sprite named "lava".
		GameObject obj = Scene.Obj(name, parent, tag);
		Scene.Add<SpriteRenderer>(obj).sprite = Scene.Sprite(name);
		return obj;
	}

	// A prefab (with a blank sprite), made on first use and again after Engine.Reset.
	static GameObject P(string name, string tag = null, Action<GameObject> build = null)
	{
		GameObject prefab;
		// A later call with the same name returns the cached template and ignores its tag and
		// build arguments.
		if (made.TryGetValue(name, out prefab) && prefab != null) return prefab;
		prefab = Engine.Prefab(name);
		if (tag != null) prefab.tag = tag;
		Scene.Add<SpriteRenderer>(prefab).sprite = Scene.Sprite(name);
		if (build != null) build(prefab);
		return made[name] = prefab;
	}

	static void Trigger(GameObject obj)
	{
		// One tile: the same 1.28 square that Wall uses for its solid box.
		Box(obj, 1.28f, 1.28f, true);
	}

	// A ground piece with the border pixels CloneSpecialGround finds (<name>_left/_right/_up/_down, _cover); breakable ones are tagged, with a trigger box the tool touches.
	static GameObject Ground(string name, bool cover = false, string tag = null, Action<GameObject> build = null)
	{
		return P(name, tag, g => {
			// "ground_1" gets children "ground_1_left", "ground_1_right", "ground_1_up" and
			// "ground_1_down".
			foreach (string side in new string[] { "_left", "_right", "_up", "_down" }) Part(g, name + side);
			if (cover) Part(g, name + "_cover");
			// Only tagged (breakable) pieces get the trigger, so untagged ground has no box from
			// this helper.
			if (tag != null) Trigger(g);
			if (build != null) build(g);
		});
	}

	static GameObject Wall(string name)
	{
		return P(name, null, g => Box(g, 1.28f, 1.28f, false));
	}

	static GameObject Extra(string name)
	{
		return P(name, null, g => {
			GroundExtraManager extra = Scene.Add<GroundExtraManager>(g);
			// Three sprites share the prefix "<name>_", and each placement may be flipped on x.
			extra.sprites = Scene.Sprites(name + "_", 3).ToArray();
			extra.randomFlipScaleX = true;
		});
	}

	static GameObject Cover(string name)
	{
		return P(name, null, g => {
			Part(g, name + "_sprite");
			GroundCoverManager cover = Scene.Add<GroundCoverManager>(g);
			cover.sprites = Scene.Sprites(name + "_", 3).ToArray();
			// The cover is shifted 0.3 sideways when placed.
			cover.deltaPos = new Vector2(0.3f, 0f);
			cover.randomFlipScaleX = true;
		});
	}

	// A part or tool lying in the level: PlayerCollision lists it by its tag, ItemInteraction drops it into lava or swamp.
	static GameObject Item(int number, params string[] parts)
	{
		return P("item_" + number, "Item" + number, g => {
			foreach (string part in parts) Part(g, part);
			// Holds a trigger box for pickups, a polygon collider and a body, so PlayerBody.Solid
			// never treats an item as ground.
			Scene.Add<ParticleSystem>(Scene.Obj("fx_item_shine", g));
			Box(g, 1f, 1f, true);
			Scene.Add<PolygonCollider2D>(g);
			Scene.Add<Rigidbody2D>(g);
			Scene.Add<ItemInteraction>(g).fxItemDie = Fx("fx_item_die");
		});
	}

	static GameObject Banner(int number)
	{
		return P("second_banner_" + number, null, g => {
			Part(g, "second_banner_icon");
			Scene.Text(g, "txt_second_banner");
		});
	}

	// A hint: its first child is what PanelHint shows; HintEvent marks it done when the target's tag comes in.
	static GameObject Hint(string id, string target = null)
	{
		// "JUMP" gives "hint_jump" with part "hint_jump_sing", a name that Game.Changes reports as
		// a mark.
		string name = "hint_" + id.ToLower();
		return P(name, null, g => {
			Part(g, name + "_sing");
			// This return leaves only the build step; targetless hints stay bare.
			if (target == null) return;
			Trigger(g);
			HintEvent done = Scene.Add<HintEvent>(g);
			done.nameHint = id;
			done.target = target;
		});
	}
}
