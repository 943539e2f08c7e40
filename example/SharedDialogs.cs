/*
 * Builds the shared scene objects from code through the Scene helpers, one static method per
 * piece, and each method returns the component or object that its caller wires into others. Kept
 * and Steam first look up their root object by name and build nothing if it is already there, so
 * every scene can call them and only one set results. The other methods build anew on each call.
 * The canvas from Root is the parent most builders take. Top must come after Blackout and Lock,
 * because it finds those two by name.
 */
using UnityEngine;
using UnityEngine.UI;

// What the menu and the level scenes both hold: the kept objects, the models, sounds, panels and the common dialogs.
public static class SharedDialogs
{
	// Made by the first scene that needs them, then kept across loads (their scripts call DontDestroyOnLoad).
	public static void Kept()
	{
		// The name lookup is the only guard: any object named obj_global stops the whole build,
		// including ChangeSkin, ModelCollection, ModelQuest and DebugBones.
		if (GameObject.Find("obj_global") != null) return;
		GameObject global = Scene.Obj("obj_global");
		Scene.Add<GlobalManager>(global);
		Scene.Add<LevelXmlParser>(global);
		ChangeSkin skin = Scene.Add<ChangeSkin>(global);
		skin.skinsCount = 32;
		skin.fxCount = 8;
		skin.allReviewIcons = Scene.Sprites("spr_skin_review_", skin.skinsCount);
		// Every public ChangeSkin field whose name starts with allSpr is filled by reflection, so
		// a new field with that prefix gets its 13 sprites with no change here; a field named
		// allSprX reads the allSprX_ prefix.
		foreach (System.Reflection.FieldInfo field in typeof(ChangeSkin).GetFields()) // each skin's own sprites, named after its field
			if (field.Name.StartsWith("allSpr")) field.SetValue(skin, Scene.Sprites(field.Name + "_", 13));
		skin.matFx = new Material(Shader.Find("Sprites/Default"));
		skin.allTexturesFx = new System.Collections.Generic.List<Texture>();
		// fxCount must be set above before this loop; it makes eight 1x1 textures, named
		// allTexturesFx_0 to allTexturesFx_7.
		for (int i = 0; i < skin.fxCount; i++) skin.allTexturesFx.Add(new Texture2D(1, 1) { name = "allTexturesFx_" + i });
		ModelCollection collection = Scene.Add<ModelCollection>("model_collection");
		collection.allItemIcon = Scene.Sprites("spr_collection_part_", 75);
		collection.allCraftedIcon = Scene.Sprites("spr_collection_item_", 15);
		Scene.Add<ModelQuest>("model_quest");
		Scene.Add<DebugBones>("obj_debug");
	}

	public static void Steam()
	{
		// This is the same name guard as in Kept, so the Steam model and its stats component are
		// made once even when several scenes call this.
		if (GameObject.Find("model_steam") != null) return;
		GameObject steam = Scene.Obj("model_steam");
		Scene.Add<ModelSteam>(steam);
		Scene.Add<SteamStatsAndAchievements>(steam);
	}

	// obj_game_root (whose Text ids GameXmlParser translates) holding the canvas.
	public static GameObject Root(string canvas_name)
	{
		// Each call makes a fresh obj_game_root, with a 1280x720 canvas, the size that the
		// full-screen pieces below (Lock, blackout, pause lock, tutorial black) also use.
		GameObject canvas = Scene.Ui(canvas_name, Scene.Obj("obj_game_root"), 1280f, 720f);
		Scene.Add<Canvas>(canvas);
		return canvas;
	}

	public static GameObject Lock(GameObject canvas)
	{
		// Top finds this image by the exact name Lock, so renaming it here breaks Top.
		return Scene.Image(canvas, "Lock", 1280f, 720f).gameObject;
	}

	// At the end of a build: the blackout and the Lock blocker go on top of the canvas' other children.
	public static void Top(GameObject canvas)
	{
		// Both lookups assume Blackout and Lock already ran: if either name is missing, Find
		// returns null and reading its transform throws. Lock is moved second, after the blackout.
		GameObject.Find("obj_blackout").transform.SetParent(canvas.transform, false);
		GameObject.Find("Lock").transform.SetParent(canvas.transform, false);
	}

	public static BlackoutManager Blackout(GameObject canvas)
	{
		GameObject obj = Scene.Image(canvas, "obj_blackout", 1280f, 720f).gameObject;
		Scene.Add<Locking>(obj);
		Scene.Anim(obj, "hide", true, "Stop");
		return Scene.Add<BlackoutManager>(obj);
	}

	public static GameObject Common()
	{
		GameObject common = Scene.Obj("obj_common");
		Scene.Add<GameXmlParser>(common);
		return common;
	}

	public static void Models()
	{
		Scene.Add<ModelLevel>("model_level");
		Scene.Add<ModelGoldkey>("model_goldkey");
		Scene.Add<ModelLogic>("model_logic");
		Scene.Add<InputController>("model_input");
		Scene.Add<ModelAudio>("model_audio");
	}

	public static GameObject Sounds(string[] sounds, string[] musik)
	{
		GameObject root = Scene.Obj("obj_sounds");
		// The jump and key sounds always come first, then the caller's sounds, then its music
		// clips, each music clip marked with "musik".
		Scene.Audio(root, "aud_jump");
		Scene.Audio(root, "aud_get_key");
		foreach (string name in sounds) Scene.Audio(root, name);
		foreach (string name in musik) Scene.Audio(root, name, "musik");
		return root;
	}

	public static PanelGoldkey Goldkey(GameObject canvas)
	{
		GameObject panel = Scene.Image(canvas, "int_panel_goldkey", 160f, 60f, 560f, 320f).gameObject;
		Scene.Anim(panel);
		PanelGoldkey goldkey = Scene.Add<PanelGoldkey>(panel);
		// The count text reads "0" until PanelGoldkey.UpdateCount is called, as DialogQuest and
		// DialogSkins do after a key change.
		goldkey.goldkeyCount = Scene.Text(panel, "txt_panel_goldkey_count", "0");
		return goldkey;
	}

	// A dialog's rows: the row sample (Text + Button, destroyed by the dialog after it copies it) and the selection frame.
	static GameObject RowSample(GameObject parent, string name)
	{
		return Scene.Button(parent, name, null, "").gameObject;
	}

	public static DialogPause Pause(GameObject canvas)
	{
		GameObject active;
		DialogPause dlg = Scene.Dialog<DialogPause>("dlg_pause", canvas, out active);
		Scene.Text(active, "txt_pause_caption", "str_pause_caption", 0f, 260f);
		// The row sample and the selection frame sit inside obj_pause_rows, the same transform
		// given as trParentRows, so copied rows share a parent with the frame.
		GameObject rows = Scene.Ui("obj_pause_rows", active, 400f, 500f);
		dlg.trParentRows = rows.transform;
		dlg.objRowSelected = Scene.Selected(rows);
		dlg.objRowSample = RowSample(rows, "txt_pause_row");
		return dlg;
	}

	public static DialogControl Control(GameObject canvas)
	{
		GameObject active;
		DialogControl dlg = Scene.Dialog<DialogControl>("dlg_control", canvas, out active);
		Scene.Text(active, "txt_control_caption", "str_control_caption", 0f, 300f);
		// The three parents overlap at the same size, and the sample and frame go on the active
		// object, not inside any of them.
		dlg.objParentMain = Scene.Ui("obj_control_main", active, 400f, 560f);
		dlg.objParentKeyboard = Scene.Ui("obj_control_keyboard", active, 400f, 560f);
		dlg.objParentControls = Scene.Ui("obj_control_controls", active, 400f, 560f);
		dlg.objRowSelected = Scene.Selected(active);
		dlg.objRowSample = RowSample(active, "txt_control_row");
		return dlg;
	}

	public static DialogAudio Audio(GameObject canvas)
	{
		GameObject active;
		DialogAudio dlg = Scene.Dialog<DialogAudio>("dlg_audio", canvas, out active);
		Scene.Text(active, "txt_audio_caption", "str_audio_caption", 0f, 200f);
		Scene.Text(active, "txt_audio_sound", "str_audio_sound", -200f, 0f);
		Scene.Text(active, "txt_audio_musik", "str_audio_musik", -200f, -80f);
		dlg.mainRows = new System.Collections.Generic.List<GameObject>();
		// mainRows is filled in a fixed order (back button, sound bar, music bar), so index 0 is
		// Back and indexes 1 and 2 are the bars.
		dlg.mainRows.Add(Scene.Button(active, "btn_audio_back", dlg.Hide, "str_audio_back", 0f, 100f).gameObject);
		// The new bar value v is ignored; each bar only tells the dialog which channel, "sound" or
		// "musik", changed.
		dlg.mainRows.Add(Scene.At(Scene.Scrollbar(active, "scr_audio_sound", v => dlg.ChangeScrollbar("sound")).gameObject, 100f, 0f));
		dlg.mainRows.Add(Scene.At(Scene.Scrollbar(active, "scr_audio_musik", v => dlg.ChangeScrollbar("musik")).gameObject, 100f, -80f));
		dlg.objRowSelected = Scene.Selected(active);
		return dlg;
	}

	public static DialogInfo Info(GameObject canvas)
	{
		GameObject active;
		DialogInfo dlg = Scene.Dialog<DialogInfo>("dlg_info", canvas, out active, true);
		Scene.Text(active, "txt_info_message");
		Scene.Button(active, "btn_info_close", () => dlg.Hide(), "str_info_close", 0f, -120f);
		return dlg;
	}

	public static DialogUniversal Universal(GameObject canvas)
	{
		GameObject active;
		DialogUniversal dlg = Scene.Dialog<DialogUniversal>("dlg_universal", canvas, out active);
		dlg.txtMessage = Scene.Text(active, "txt_universal_message", "", 0f, 80f);
		// Both buttons start with no action and no label key; the txtLeft and txtRight texts built
		// inside them next carry the labels.
		dlg.btnLeft = Scene.Button(active, "btn_universal_left", null, null, -150f, -100f).gameObject;
		dlg.btnRight = Scene.Button(active, "btn_universal_right", null, null, 150f, -100f).gameObject;
		dlg.txtLeft = Scene.Text(dlg.btnLeft, "txt_universal_left");
		dlg.txtRight = Scene.Text(dlg.btnRight, "txt_universal_right");
		dlg.objRowSelected = Scene.Selected(active);
		return dlg;
	}

	public static DialogTutorial Tutorial(GameObject canvas)
	{
		GameObject active;
		DialogTutorial dlg = Scene.Dialog<DialogTutorial>("dlg_tutorial", canvas, out active);
		dlg.objBlack = Scene.Image(active, "spr_tutorial_black", 1280f, 720f).gameObject;
		dlg.objFullScreenClk = Scene.Button(active, "btn_tutorial_fullscreen", dlg.Hide).gameObject;
		dlg.objFrame = Scene.Button(active, "btn_tutorial_frame").gameObject;
		dlg.objDialog = Scene.Image(active, "spr_tutorial_dialog", 800f, 320f).gameObject;
		dlg.objMessage = Scene.Text(dlg.objDialog, "txt_tutorial_message").gameObject;
		return dlg;
	}

	public static Cheater Cheats(GameObject canvas)
	{
		GameObject root = Scene.Ui("obj_cheats", canvas, 300f, 400f, -500f, 0f);
		Cheater cheater = Scene.Add<Cheater>(root);
		Scene.Button(root, "btn_cheats", cheater.Show, "Cheats");
		cheater.objButtons = Scene.Ui("obj_cheats_buttons", root, 300f, 400f);
		cheater.objButtonsWins = Scene.Ui("obj_cheats_wins", cheater.objButtons);
		// The Win 1 to Win 3 buttons sit at y = 100 - 40*i, so at 60, 20 and -20. stars copies i
		// because every lambda in a for loop shares one i, which is 4 once the loop ends; without
		// the copy, every button would call WinLevel(4).
		for (int i = 1; i <= 3; i++)
		{
			int stars = i;
			Scene.Button(cheater.objButtonsWins, "btn_cheat_win_" + i, () => cheater.WinLevel(stars), "Win " + i, 0f, 100f - 40f * i);
		}
		cheater.objButtonsSection = Scene.Ui("obj_cheats_section", cheater.objButtons);
		Scene.Button(cheater.objButtonsSection, "btn_cheat_section", cheater.UnlockSection, "Unlock section", 0f, 60f);
		Scene.Button(cheater.objButtons, "btn_cheat_goldkey", () => cheater.AddGoldKey(10), "+10 keys", 0f, -100f);
		Scene.Button(cheater.objButtons, "btn_cheat_steam_reset", cheater.SteamResetAchievements, "Reset Steam", 0f, -140f);
		return cheater;
	}

	public static PauseLock PauseLock(GameObject canvas)
	{
		GameObject obj = Scene.Ui("obj_pause_lock", canvas, 1280f, 720f);
		PauseLock pause = Scene.Add<PauseLock>(obj);
		pause.objLock = Scene.Image(obj, "spr_pause_lock", 1280f, 720f).gameObject;
		return pause;
	}
}
