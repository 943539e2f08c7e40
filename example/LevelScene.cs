/*
 * Builds the "level" scene in a fixed order: shared canvas parts, models, obj_common, the dialogs,
 * GameController and PlayerController, then prefabs, bounds, the player, camera, background and
 * in-game panels. The dialogs are built before GameController and moved onto the canvas at the
 * end, so they are drawn over the panels. The public string methods read the built scene back for
 * Game.Changes and return null outside the level. PlayerBody supplies the player's falling,
 * landing and wall stops each frame. CameraCanvas keeps the canvas in front of the camera, scaled
 * to what the camera sees.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The "level" scene: GameController and the player on obj_common, the player's body, camera and background, the level's panels and dialogs.
public static class LevelScene
{
	public static void Build()
	{
		SharedDialogs.Kept();
		SharedDialogs.Steam();
		GameObject canvas = SharedDialogs.Root("obj_canvas");
		SharedDialogs.Lock(canvas);
		BlackoutManager blackout = SharedDialogs.Blackout(canvas);
		SharedDialogs.Models(); // before obj_common: the models get their data in Start, and GameController.Start reads ModelLogic
		GameObject common = SharedDialogs.Common();
		// The dialogs start before GameController, as Unity's scene leaves them: their Start hides their content, so GameController.Start
		// switches off only the level's own buttons still shown. DialogWin and DialogFail read the level from its field (its Start sets it again).
		GameObject[] dialogs = { Win(canvas, common), Fail(canvas, common), Character(canvas), SharedDialogs.Pause(canvas).gameObject,
			SharedDialogs.Control(canvas).gameObject, SharedDialogs.Audio(canvas).gameObject, SharedDialogs.Info(canvas).gameObject, SharedDialogs.Tutorial(canvas).gameObject };
		// Added after the dialogs exist, per the ordering explained above.
		GameController game = Scene.Add<GameController>(common);
		// The level number comes from GlobalManager.selectLevel on obj_global, which must already
		// exist when this scene is built.
		game.currentLevel = GameObject.Find("obj_global").GetComponent<GlobalManager>().selectLevel;
		PlayerController control = Scene.Add<PlayerController>(common);
		GameObject sounds = SharedDialogs.Sounds(new string[] { "aud_destroy_2", "aud_fell_down", "aud_destructable", "aud_level_fail", "aud_level_win" }, new string[] { "aud_level_theme" });
		sounds.transform.Find("aud_level_theme").GetComponent<AudioSource>().Play(); // plays on awake

		game.gameController = common;
		game.objCanvas = canvas;
		game.objBlackout = blackout;
		// Four banner pictures and seven tutorial pages, loaded by prefix.
		game.sprBannerArtList = Scene.Sprites("spr_banner_art_", 4);
		game.sprTutorialList = Scene.Sprites("spr_tutorial_", 7);
		// Fill needs the GameController added above; the two tool prefabs go to PlayerController.
		LevelPrefabs.Fill(game);
		control.prfItem4Hand = LevelPrefabs.Tool(4);
		control.prfItem5Hand = LevelPrefabs.Tool(5);
		Scene.Obj("obj_field_game");
		game.objStartPlace = Scene.Obj("obj_start_place");
		// A trigger strip 1000 wide tagged Die, so falling off anywhere counts as a death and
		// appears in Places.
		game.dieDown = Scene.Obj("obj_die_down", null, "Die");
		LevelPrefabs.Box(game.dieDown, 1000f, 1.28f, true);
		game.borderLeft = Scene.Obj("obj_border_left");
		// Solid walls 0.2 wide and 1000 tall; PlayerBody treats them as solids and stops sideways
		// moves into them.
		LevelPrefabs.Box(game.borderLeft, 0.2f, 1000f, false);
		game.borderRight = Scene.Obj("obj_border_right");
		LevelPrefabs.Box(game.borderRight, 0.2f, 1000f, false);
		game.objPlayer = Player();

		game.objCamera = Scene.Obj("obj_camera");
		// At z -10 the camera sits in front of the scene; CameraCanvas places the canvas 10 units
		// ahead of it.
		game.objCamera.transform.position = new Vector3(0f, 0f, -10f);
		Scene.Add<Camera>(game.objCamera).orthographicSize = 4f;
		Scene.Add<CameraCanvas>(canvas).cam = game.objCamera.GetComponent<Camera>();
		CameraController2 follow = Scene.Add<CameraController2>(game.objCamera);
		follow.gameController = game;
		follow.player = game.objPlayer;
		BackgroundGenerate back = Scene.Add<BackgroundGenerate>("obj_background");
		LevelPrefabs.Background(back);
		// The background's transform is the plane the camera follow moves.
		follow.objPlane1 = back.transform;

		Scene.Ui("obj_canvas_ingame", canvas, 1280f, 720f);
		SharedDialogs.Goldkey(canvas);
		GameObject level = Scene.Ui("int_panel_level", canvas, 200f, 60f, 0f, 320f);
		Scene.Add<PanelLevel>(level).txtLevel = Scene.Text(level, "txt_panel_level");
		GameObject use = Scene.Ui("int_panel_use", canvas, 80f, 80f, 560f, -320f);
		Scene.Add<PanelUse>(use).imageIndicator = Scene.Image(use, "spr_panel_use", 80f, 80f);
		Scene.Text(use, "txt_panel_use", "str_use_caption");
		Hint(canvas);
		Stars(canvas);
		foreach (GameObject dialog in dialogs) dialog.transform.SetParent(canvas.transform, false); // drawn over the panels
		SharedDialogs.PauseLock(canvas);
		SharedDialogs.Top(canvas);
		// The cheats canvas hangs from obj_canvas's parent rather than from obj_canvas.
		SharedDialogs.Cheats(Scene.Ui("obj_canvas_cheats", canvas.transform.parent.gameObject, 1280f, 720f));
	}

	// The skeleton: parts under player_center, one collider set and ground check per shape (the feet reach 0.8 lower), the clips' events.
	static GameObject Player()
	{
		GameObject player = Scene.Obj("player");
		Animator anim = Scene.Anim(player, "jump_state", true, "CheckGroundedToJump", "JumpEnd");
		// One clip each for tools 4 and 5, with events that switch the tool's use box on and off.
		for (int i = 4; i <= 5; i++) Scene.Anim(player, "use_item_" + i, true, "SetUsePlaseEnabled", "SetUsePlaseDisabled", "UseAnimEnd");
		Scene.Add<AnimationsEvent>(player).animatorCurrent = anim;
		GameObject center = Scene.Obj("player_center", player);
		LevelPrefabs.Part(Scene.Obj("skull", center), "head");
		GameObject ribs = Scene.Obj("ribs", Scene.Obj("spine", center));
		// The part groups are created hidden.
		Parts(ribs, "hands", "hand_1_2", "hand_1_3", "hand_1_4", "hand_2_2", "hand_2_3", "hand_2");
		Parts(ribs, "foots", "foot_1_1", "foot_1_2", "foot_1_3", "foot_2_1", "foot_2_2", "foot_2_3");
		Parts(ribs, "bodys", "body_1", "body_2", "body_3");
		// The tool in hand becomes this object's first child, which Game's "tool" command reads.
		Scene.Obj("player_item", center);

		PlayerBody body = Scene.Add<PlayerBody>(player);
		body.body = Scene.Add<Rigidbody2D>(player);
		GameObject colliders = Scene.Obj("player_colliders", player);
		foreach (string shape in new string[] { "head", "head_body", "head_body_hand", "head_body_foot", "head_body_hand_foot" })
		{
			// The last argument is true only for "head", so at start only the head collider set is
			// on, the child Game.PlayerCollider picks.
			GameObject obj = Scene.Obj("player_collider_" + shape, colliders, "Player", shape == "head");
			float height = shape == "head" ? 0.6f : shape.EndsWith("foot") ? 2f : 1.2f;
			// Each box's bottom lands on the ground check: head height 0.6, offset 0.3-0.64=-0.34,
			// bottom -0.64; head_body 1.2, offset -0.04, bottom -0.64; foot shapes 2, offset
			// -0.44, bottom -1.44. Hand shapes are 0.9 wide, the others 0.6.
			LevelPrefabs.Box(obj, shape.Contains("hand") ? 0.9f : 0.6f, height, false, height / 2f - (shape.EndsWith("foot") ? 1.44f : 0.64f));
			PlayerCollision collision = Scene.Add<PlayerCollision>(obj);
			collision.objPlayer = player;
			collision.PrfFxPortalWin = LevelPrefabs.Fx("fx_portal_win");
			collision.PrfFxGetkey = LevelPrefabs.Fx("fx_get_key");
			collision.PrfFxRespown = LevelPrefabs.Fx("fx_respawn");
		}
		GameObject checks = Scene.Obj("player_check_ground", player);
		// Three checks are enough because the hand variants share the bottoms of their shapes
		// without hands.
		foreach (string shape in new string[] { "head", "head_body", "head_body_foot" })
		{
			GameObject obj = Scene.At(Scene.Obj("player_check_ground_" + shape, checks, "Player", shape == "head"), 0f, shape.EndsWith("foot") ? -1.44f : -0.64f);
			LevelPrefabs.Box(obj, 0.4f, 0.1f, false);
			Scene.Add<CheckGround>(obj);
		}
		// A trigger 0.96 above the player's origin, created hidden.
		GameObject notFit = Scene.At(Scene.Obj("player_check_not_fit_foot", player, "Player", false), 0f, 0.96f);
		LevelPrefabs.Box(notFit, 0.5f, 0.6f, true);
		Scene.Add<CheckNotFitFoot>(notFit);
		GameObject train = Scene.Add<ParticleSystem>("fx_player_train", player).gameObject;
		Scene.Add<ParticleSystemRenderer>(train).sharedMaterial = GameObject.Find("obj_global").GetComponent<ChangeSkin>().matFx; // the effect's material
		// PlayerBody reads its active collider and ground check from these two parents.
		body.colliders = colliders;
		body.checks = checks;
		return player;
	}

	static void Parts(GameObject parent, string name, params string[] parts)
	{
		GameObject obj = Scene.Obj(name, parent, null, false);
		foreach (string part in parts) LevelPrefabs.Part(obj, part);
	}

	static void Hint(GameObject canvas)
	{
		GameObject panel = Scene.Ui("int_panel_hint", canvas, 160f, 80f, 400f, -320f);
		PanelHint hint = Scene.Add<PanelHint>(panel);
		// The hint button calls PanelHint.TryShowCurrent; its price text sits 60 to the right.
		hint.btnUse = Scene.Button(panel, "btn_hint", hint.TryShowCurrent, "str_hint_caption").gameObject;
		Scene.Text(hint.btnUse, "txt_panel_price", "", 60f, 0f);
		hint.objArrowPanel = Scene.Ui("obj_hint_arrow", panel);
		hint.objArrow = Scene.Image(hint.objArrowPanel, "spr_hint_arrow", 60f, 30f).gameObject;
	}

	static void Stars(GameObject canvas)
	{
		GameObject panel = Scene.Ui("int_panel_stars", canvas, 300f, 60f, -440f, 320f);
		PanelStars stars = Scene.Add<PanelStars>(panel);
		GameObject on = Scene.Ui("int_panel_stars_active", panel, 300f, 60f);
		stars.barFill1 = Scene.Image(on, "spr_stars_bar_1", 80f, 20f, -100f, 0f);
		stars.barFill2 = Scene.Image(on, "spr_stars_bar_2", 80f, 20f, 0f, 0f);
		stars.barFill3 = Scene.Image(on, "spr_stars_bar_3", 80f, 20f, 100f, 0f);
		stars.objStar1 = Scene.Image(on, "spr_stars_star_1", 30f, 30f, -100f, 25f).gameObject;
		stars.objStar2 = Scene.Image(on, "spr_stars_star_2", 30f, 30f, 0f, 25f).gameObject;
		stars.objStar3 = Scene.Image(on, "spr_stars_star_3", 30f, 30f, 100f, 25f).gameObject;
		stars.timerValue = Scene.Text(on, "txt_stars_timer", "", 0f, -25f);
	}

	static GameObject Win(GameObject canvas, GameObject common)
	{
		GameObject active;
		DialogWin win = Scene.Dialog<DialogWin>("dlg_win", canvas, out active, true);
		win.objDialogBack = Scene.Image(active, "spr_win_back", 600f, 400f).GetComponent<RectTransform>();
		Scene.Text(active, "txt_win_caption", "str_win_caption", 0f, 160f);
		// Created gray (red 0.5), so State's win-star count, which needs red exactly 1, starts at
		// zero.
		for (int i = 1; i <= 3; i++) Scene.Image(active, "spr_win_star_" + i + "_fill", 80f, 80f, -200f + 100f * i, 80f).color = Color.gray;
		win.objInfo = Scene.Ui("obj_win_info", active, 400f, 40f);
		Scene.Text(win.objInfo, "txt_win_time", "str_win_time", -150f, 0f);
		win.txtTimeCurrent = Scene.Text(win.objInfo, "txt_win_time_current", "", -50f, 0f);
		Scene.Text(win.objInfo, "txt_win_target", "str_win_target", 50f, 0f);
		win.txtTimeTarget = Scene.Text(win.objInfo, "txt_win_time_target", "", 150f, 0f);
		Scene.Text(active, "txt_win_reward", "str_win_reward", -50f, -50f);
		win.txtRewardCount = Scene.Text(active, "txt_win_reward_count", "0", 50f, -50f);
		win.selectList = Rows(active, "btn_win_", new string[] { "next", "restart", "menu" }, new string[] { "str_win_next", "str_pause_restart", "str_pause_menu" },
			() => common.SendMessage("LoadNextLevel"), () => common.SendMessage("RestartLevel"), () => common.SendMessage("LoadMenu"));
		win.objRowSelected = Scene.Selected(active);
		return win.gameObject;
	}

	static GameObject Fail(GameObject canvas, GameObject common)
	{
		GameObject active;
		DialogFail fail = Scene.Dialog<DialogFail>("dlg_fail", canvas, out active);
		Scene.Text(active, "txt_fail_caption", "str_fail_caption", 0f, 160f);
		fail.selectList = Rows(active, "btn_fail_", new string[] { "continue", "restart", "menu" }, new string[] { "str_fail_continue", "str_pause_restart", "str_pause_menu" }, fail.TryContinue, () => common.SendMessage("RestartLevel"), () => common.SendMessage("LoadMenu"));
		// The key count text rides on the first row, Continue.
		Scene.Text(fail.selectList[0], "txt_fail_respawn_goldkey_count", "", 150f, 0f);
		fail.objRowSelected = Scene.Selected(active);
		return fail.gameObject;
	}

	static List<GameObject> Rows(GameObject parent, string prefix, string[] ids, string[] texts, params UnityEngine.Events.UnityAction[] clicks)
	{
		List<GameObject> rows = new List<GameObject>();
		// ids, texts and clicks are paired by index.
		for (int i = 0; i < ids.Length; i++) rows.Add(Scene.Button(parent, prefix + ids[i], clicks[i], texts[i], 0f, -80f * i - 100f).gameObject);
		return rows;
	}

	static GameObject Character(GameObject canvas)
	{
		GameObject active;
		DialogCharacter character = Scene.Dialog<DialogCharacter>("dlg_character", canvas, out active);
		character.objActive = active;
		character.txtPhrase = Scene.Text(active, "txt_character_phrase", "", 0f, -100f);
		character.phraseCount = 3;
		character.allObjCharacters = new List<GameObject> { Scene.Image(active, "spr_character_1", 200f, 200f).gameObject, Scene.Image(active, "spr_character_2", 200f, 200f).gameObject };
		return character.gameObject;
	}

	// What the level shows beside its texts, for the host's printing: the Use indicator, the stars, the hint, the camera.
	public static string State()
	{
		GameObject use = GameObject.Find("int_panel_use");
		if (use == null) return null;
		// An indicator alpha below 1 reads as "dim".
		string state = "use " + (use.GetComponent<PanelUse>().imageIndicator.color.a < 1f ? "dim" : "lit");
		// GameObject.Find sees only active objects, so only the stars still shown are counted.
		if (GameObject.Find("int_panel_stars_active") != null) state += ", stars " + Enumerable.Range(1, 3).Count(i => GameObject.Find("spr_stars_star_" + i) != null);
		GameObject hint = GameObject.Find("btn_hint");
		if (hint != null) state += hint.GetComponent<Button>().interactable ? ", hint button" : ", hint button off";
		GameObject arrow = GameObject.Find("spr_hint_arrow");
		// For a turn about z, atan2(z, w) is half the angle in radians, and times 360/π gives
		// degrees; 90° has z=w≈0.707, atan2=π/4, so 90. Adding 360 and taking the remainder keeps
		// the result in 0-359.
		if (arrow != null) state += ", hint arrow angle " + ((Mathf.Atan2(arrow.transform.rotation.z, arrow.transform.rotation.w) * 360f / Mathf.PI + 360f) % 360f).ToString("0", CultureInfo.InvariantCulture);
		GameObject train = GameObject.Find("fx_player_train");
		if (train != null) state += ", trail " + train.GetComponent<ParticleSystemRenderer>().sharedMaterial.mainTexture.name;
		if (GameObject.Find("dlg_win_active") != null) state += ", win stars " + Enumerable.Range(1, 3).Count(i => GameObject.Find("spr_win_star_" + i + "_fill").GetComponent<Image>().color.r == 1f);
		return state + ", camera " + Game.Vec(GameObject.Find("obj_camera").transform.position);
	}

	// The parallax plane's position, its stars and moon (BackgroundGenerate).
	public static string Background()
	{
		GameObject back = GameObject.Find("obj_background");
		if (back == null) return null;
		// The list includes obj_background itself.
		List<string> names = back.GetComponentsInChildren<Transform>().Select(tr => tr.name).ToList();
		return "plane " + Game.Vec(back.transform.position) + ", stars " + names.Count(name => name.StartsWith("sky_star")) + (names.Any(name => name.StartsWith("moon_")) ? ", moon" : ", no moon");
	}

	// The ground decor placed: covers (GroundCoverManager), torches and fossils (GroundExtraManager, by the sprite it chose).
	public static string Decor()
	{
		GameObject field = GameObject.Find("obj_field_game");
		if (field == null) return null;
		// Each GroundExtraManager is identified by the sprite it ended up with, so torches and
		// fossils are told apart by name prefix.
		List<string> extras = field.GetComponentsInChildren<GroundExtraManager>().Select(extra => extra.GetComponent<SpriteRenderer>().sprite.name).ToList();
		return "covers " + field.GetComponentsInChildren<GroundCoverManager>().Length + ", torches " + extras.Count(name => name.StartsWith("torch_")) + ", fossils " + extras.Count(name => name.StartsWith("fossil_"));
	}

	// The things lying in the level that can be taken or broken.
	public static string Things()
	{
		return Field("Item", "Goldkey", "Collection", "Almanac", "Destructible");
	}

	// The places the player can be sent into: exits, hazards, spawn places, hints not done yet.
	public static string Places()
	{
		return Field("EndLevel", "Die", "Viscous", "Scatter", "SpawnPlace", "HINT_");
	}

	// The level's active colliders with these tags (a hint as HINT_<name>), each under the name of the element that holds it.
	static string Field(params string[] tags)
	{
		GameObject field = GameObject.Find("obj_field_game");
		if (field == null) return null;
		List<string> found = new List<string>();
		foreach (Collider2D col in field.GetComponentsInChildren<Collider2D>())
		{
			HintEvent hint = col.GetComponent<HintEvent>();
			string tag = hint != null ? "HINT_" + hint.nameHint : col.tag;
			// Tags match by prefix, so "Destructible2" counts as "Destructible" and every hint
			// counts under "HINT_".
			if (!tags.Any(tag.StartsWith)) continue;
			Transform element = col.transform;
			while (!element.name.StartsWith("element")) element = element.parent;
			string entry = element.name + " " + tag;
			if (tag.StartsWith("Item")) entry += " " + element.GetComponentsInChildren<SpriteRenderer>().Take(2).Last().sprite.name; // the sprite its first part wears (or its own)
			// An element with several matching colliders is listed once.
			if (!found.Contains(entry)) found.Add(entry);
		}
		return string.Join(", ", found);
	}
}

// Unity's physics, as far as the host plays it for the player: the body moves by its velocity, walls and ground (static solid colliders) stop it, and it falls until its active ground check stands on one.
// A hard landing keeps its speed: PlayerCollision reads it in LateUpdate when the host sends the collision ("land").
public class PlayerBody : MonoBehaviour
{
	/// <summary>
	/// Downward acceleration per second squared; at 60 frames a second, each airborne frame adds
	/// about -0.42 to the velocity.
	/// </summary>
	const float gravity = 25f;
	/// <summary>
	/// A fall at this speed or faster keeps its velocity on touching ground, so the collision
	/// "land" sends afterwards can read it.
	/// </summary>
	const float hardLanding = -25f;

	public Rigidbody2D body;
	public GameObject colliders;
	public GameObject checks;

	void Update()
	{
		// A kinematic body is left where other code puts it.
		if (body.isKinematic) return;
		float dt = Time.deltaTime;
		Vector2 v = body.velocity;
		Vector3 pos = transform.position;
		// Without includeInactive, only active children are searched, so the collider set in use
		// gives the shape.
		BoxCollider2D shape = colliders.GetComponentInChildren<BoxCollider2D>();
		if (shape != null)
		{
			Vector2 center = (Vector2)pos + shape.offset, step = new Vector2(v.x * dt, 0f);
			// Shrinking the half-height by 0.05 keeps the ground under the box from counting as a
			// sideways overlap.
			Vector2 half = shape.size / 2f - new Vector2(0f, 0.05f);
			// The sideways step is taken when the moved box hits no solid or reaches less deep
			// into them, so a player already overlapping a wall can still back out.
			if (!Solid(center + step - half, center + step + half).Any() || Depth(center + step - half, center + step + half) < Depth(center - half, center + half)) pos.x += v.x * dt;
		}
		pos.y += v.y * dt;
		CheckGround check = checks.GetComponentInChildren<CheckGround>();
		float top = float.NaN;
		// The ground check runs only while not rising, so a jump passes up through solids.
		if (check != null && v.y <= 0f)
		{
			// The check's position is re-based onto the new position, after this frame's movement.
			Vector2 at = (Vector2)(check.transform.position - transform.position + pos);
			Vector2 half = check.GetComponent<BoxCollider2D>().size / 2f;
			// v.y is not positive, so subtracting v.y*dt raises the area's top by the distance
			// just fallen; ground crossed within one frame is still found, and the highest solid
			// top wins.
			top = Solid(at - half, at + half - new Vector2(0f, v.y * dt)).Select(Top).DefaultIfEmpty(float.NaN).Max();
			// Snaps the player up so that the check's centre rests on that top.
			if (!float.IsNaN(top)) pos.y += top - at.y;
		}
		// No ground adds gravity; ground with v.y above -25 stops the fall; at -25 or below the
		// speed is kept.
		body.velocity = new Vector2(v.x, float.IsNaN(top) ? v.y - gravity * dt : v.y > hardLanding ? 0f : v.y);
		transform.position = pos;
	}

	static IEnumerable<Collider2D> Solid(Vector2 a, Vector2 b)
	{
		// Triggers, anything tagged Player and anything carrying a Rigidbody2D (boxes, items) are
		// not solid here.
		return Physics2D.OverlapAreaAll(a, b).Where(c => !c.isTrigger && c.tag != "Player" && c.GetComponent<Rigidbody2D>() == null);
	}

	// How far the box reaches sideways into the solids it overlaps: a move that leaves or lessens the overlap is allowed.
	static float Depth(Vector2 a, Vector2 b)
	{
		// For a box spanning x 0 to 1 against a wall from 0.8 to 2, the depth is
		// min(1,2)-max(0,0.8)=0.2.
		return Solid(a, b).Sum(col => Mathf.Min(b.x, Side(col, 1f)) - Mathf.Max(a.x, Side(col, -1f)));
	}

	static float Side(Collider2D col, float sign)
	{
		BoxCollider2D box = col as BoxCollider2D;
		// For a polygon, sign 1 gives the largest point x and sign -1 the smallest; a polygon's
		// offset is not added.
		return col.transform.position.x + (box != null ? box.offset.x + sign * box.size.x / 2f : ((PolygonCollider2D)col).points.Max(p => sign * p.x) * sign);
	}

	static float Top(Collider2D col)
	{
		BoxCollider2D box = col as BoxCollider2D;
		// A polygon's top is its highest point y plus the object's y.
		return col.transform.position.y + (box != null ? box.offset.y + box.size.y / 2f : ((PolygonCollider2D)col).points.Max(p => p.y));
	}
}

// Unity's camera canvas (Screen Space - Camera): in front of the camera at its plane distance, following it, its height as much of the world as the camera sees.
public class CameraCanvas : MonoBehaviour
{
	public Camera cam;
	public float planeDistance = 10f;

	void Awake()
	{
		// Calling LateUpdate here places the canvas before its first frame.
		LateUpdate();
	}

	void LateUpdate()
	{
		// An orthographic size of 4 shows 8 world units of height; a canvas 720 tall then scales
		// by 8/720, about 0.011.
		float scale = 2f * cam.orthographicSize / GetComponent<RectTransform>().sizeDelta.y;
		transform.localScale = new Vector3(scale, scale, scale);
		// planeDistance forward on z puts the canvas in front of the camera.
		transform.position = cam.transform.position + new Vector3(0f, 0f, planeDistance);
	}
}
