/*
 * Builds the menu scene's object tree in code, in place of a scene file. The shared kept objects
 * come first, then a canvas with lock and blackout, then a common object that carries Locking, the
 * models and Menu. After that come the page views, the sample objects, the side panels and every
 * dialog. Build stores most created objects straight into fields of Menu or of each dialog
 * component. The pause button and the panel buttons are the exception: they find their dialog by
 * name only when clicked. Each private helper builds one dialog through Scene.Dialog and fills
 * that dialog's fields with content under its active child.
 */
using UnityEngine;
using UnityEngine.UI;

// The "menu" scene: the level pages, side panels, and the menu's dialogs.
public static class MenuScene
{
	public static void Build()
	{
		SharedDialogs.Kept();
		SharedDialogs.Steam();
		GameObject canvas = SharedDialogs.Root("obj_canvas");
		SharedDialogs.Lock(canvas);
		BlackoutManager blackout = SharedDialogs.Blackout(canvas);
		GameObject common = SharedDialogs.Common();
		// The Locking component lives on the common object and is handed to Menu as objAllLock
		// below.
		Locking allLock = Scene.Add<Locking>(common);
		SharedDialogs.Models(); // before Menu: the models get their data in Start, and Menu.Start reads ModelLogic
		Menu menu = Scene.Add<Menu>(common);
		SharedDialogs.Sounds(new string[] { "aud_revert" }, new string[] { "aud_menu_theme" });

		menu.objCanvas = canvas;
		menu.objBlackout = blackout;
		menu.objAllLock = allLock;
		// Scene.Sprites counts from zero, so this makes spr_world_button_0 through
		// spr_world_button_4.
		menu.sprWorldButtons = Scene.Sprites("spr_world_button_", 5);
		menu.sprStarActive = Scene.Sprite("spr_star_active");
		menu.fxFanfare = Fx("fx_fanfare");
		menu.fxOpenWorld = Fx("fx_open_world");
		menu.fxUnlockWorld = Fx("fx_unlock_world");
		// With no parameter, Scene.Anim only ensures an Animator exists and wires no animation
		// events.
		menu.buttonsAnims = Scene.Anim(Scene.Obj("obj_buttons_anims", canvas));
		menu.profileScreen = Scene.Ui("obj_profile_screen", canvas, 1280f, 720f);
		// These views nest: profile screen, then pages, then scroll, each 1280 by 720. The pages'
		// centre view instead hangs directly under the canvas.
		menu.panelPages = Scene.Ui("obj_panel_pages", menu.profileScreen, 1280f, 720f);
		menu.panelScroll = Scene.Ui("obj_panel_scroll", menu.panelPages, 1280f, 720f);
		menu.centerPages = Scene.Ui("obj_center_pages", canvas, 1280f, 720f).GetComponent<RectTransform>();
		menu.txtPagesCount = Scene.Text(canvas, "txt_pages_count", "- 1 -", 0f, -320f).gameObject;
		menu.txtPagesCaption = Scene.Text(canvas, "txt_pages_caption", "", 0f, 300f).gameObject;
		// The text argument is null, so both arrows are Image buttons. They sit at x -600 and 600
		// on the 1280-wide layout.
		menu.btnArrowLeft = Scene.Button(canvas, "btn_arrow_left", menu.ScrollMoveLeft, null, -600f, 0f).gameObject;
		menu.btnArrowRight = Scene.Button(canvas, "btn_arrow_right", menu.ScrollMoveRight, null, 600f, 0f).gameObject;

		// The sample objects are grouped under one parent, and Menu keeps that parent as
		// objAllSamples.
		GameObject samples = Scene.Ui("obj_all_samples", canvas, 1280f, 720f);
		menu.objAllSamples = samples;
		menu.pnlPageSample = Scene.Ui("obj_page_sample", samples, 1280f, 720f);
		menu.screenSample = Scene.Ui("obj_screen_sample", samples, 1000f, 600f);
		Scene.Ui("screen_levels_Sample", menu.screenSample, 1000f, 600f);
		// Scene.Button always makes a 200 by 40 rect, so the lock is resized to cover the whole
		// 1000 by 600 sample screen.
		Scene.Button(menu.screenSample, "screen_lock_Sample").GetComponent<RectTransform>().sizeDelta = new Vector2(1000f, 600f);
		menu.lastScreenSample = Scene.Text(samples, "txt_last_screen_sample").gameObject;
		GameObject level = Scene.Button(samples, "btn_level_sample").gameObject;
		Scene.Text(level, "txt_btn_level_Sample");
		// Stars go at x = -40 + 40(i-1): i=1 gives -40, i=2 gives 0 and i=3 gives 40, all at y
		// -50.
		for (int i = 1; i <= 3; i++) Scene.Image(level, "btn_level_star_" + i + "_Sample", 30f, 30f, -40f + 40f * (i - 1), -50f);
		Scene.Image(level, "btn_level_key_Sample", 30f, 30f, 40f, 50f);
		menu.buttonLevelSample = level;

		// The three panels sit in a row at y 300, at x -560, -440 and -320.
		Panel<PanelQuest>(canvas, "int_panel_quest", -560f, "dlg_quest");
		Panel<PanelCollection>(canvas, "int_panel_collection", -440f, "dlg_collection");
		Panel<PanelSkins>(canvas, "int_panel_skins", -320f, "dlg_skins");
		SharedDialogs.Goldkey(canvas);
		Selecter selecter = Scene.Add<Selecter>("model_selecter");
		selecter.objFrameSelected = Scene.Image(canvas, "spr_selecter_frame", 120f, 120f).gameObject;
		// The button looks up dlg_pause only at click time. If no object of that name is found
		// then, GetComponent is called on null and the click throws.
		Scene.Button(canvas, "btn_pause", () => GameObject.Find("dlg_pause").GetComponent<DialogPause>().Show(), null, 580f, -320f);

		SharedDialogs.Pause(canvas);
		Profile(canvas);
		Support(canvas);
		Credits(canvas);
		SharedDialogs.Control(canvas);
		SharedDialogs.Audio(canvas);
		Opening(canvas);
		SharedDialogs.Tutorial(canvas);
		Collection(canvas);
		Quest(canvas);
		Skins(canvas);
		SharedDialogs.Universal(canvas);
		SharedDialogs.Info(canvas);
		// The cheats canvas is a sibling of obj_canvas under the canvas's parent, so the canvas
		// must have a parent at this point.
		SharedDialogs.Cheats(Scene.Ui("obj_canvas_cheats", canvas.transform.parent.gameObject, 1280f, 720f));
		SharedDialogs.PauseLock(canvas);
		SharedDialogs.Top(canvas);
	}

	/// <summary>
	/// An effect object comes from Engine.Prefab, and a ParticleSystem is added to it here.
	/// </summary>
	static GameObject Fx(string name)
	{
		GameObject fx = Engine.Prefab(name);
		Scene.Add<ParticleSystem>(fx);
		return fx;
	}

	// A side panel: its button (objActive, shown from its level on) opens the dialog; the marker (objSing) tells of news.
	static void Panel<T>(GameObject canvas, string name, float x, string dialog) where T : Component
	{
		// Each panel is 100 by 100 at y 300 and at the given x.
		GameObject panel = Scene.Ui(name, canvas, 100f, 100f, x, 300f);
		// Substring(4) drops the first four characters, so "int_panel_quest" becomes a button
		// named "btn_panel_quest". The click sends "Show" to whatever object carries the dialog
		// name when the click happens.
		GameObject button = Scene.Button(panel, "btn_" + name.Substring(4), () => GameObject.Find(dialog).SendMessage("Show")).gameObject;
		T script = Scene.Add<T>(panel);
		// T must be PanelQuest, PanelCollection or PanelSkins. Any other type falls through to the
		// last branch, where the as-cast gives null. Only quest and collection panels get an
		// objSing marker.
		if (script is PanelQuest quest)
		{
			quest.objActive = button;
			quest.objSing = Scene.Image(button, "spr_panel_quest_sing", 20f, 20f).gameObject;
		}
		else if (script is PanelCollection collection)
		{
			collection.objActive = button;
			collection.objSing = Scene.Image(button, "spr_panel_collection_sing", 20f, 20f).gameObject;
		}
		else (script as PanelSkins).objActive = button;
	}

	static void Profile(GameObject canvas)
	{
		GameObject active;
		// Scene.Dialog makes the 800 by 600 dialog with its HideEnd event and returns its content
		// parent in active.
		DialogProfile dlg = Scene.Dialog<DialogProfile>("dlg_profile", canvas, out active);
		Scene.Text(active, "txt_profile_caption", "str_profile_caption", 0f, 300f);
		dlg.objParentMain = Scene.Ui("obj_profile_main", active, 400f, 500f);
		dlg.objParentSettings = Scene.Ui("obj_profile_settings", active, 400f, 500f);
		dlg.objCurentProfile = Scene.Image(active, "spr_profile_current", 30f, 30f, -250f, 0f).gameObject;
		dlg.objRowSelected = Scene.Selected(active);
		// The row sample gets an empty text, so it is built as a text row rather than an Image
		// button.
		dlg.objRowSample = Scene.Button(active, "txt_profile_row", null, "").gameObject;
	}

	static void Support(GameObject canvas)
	{
		GameObject active;
		DialogSupport dlg = Scene.Dialog<DialogSupport>("dlg_support", canvas, out active);
		Scene.Text(active, "txt_support_caption", "str_support_caption", 0f, 200f);
		// The selection frame and the row sample both go under the rows parent, which the dialog
		// keeps as trParentRows.
		GameObject rows = Scene.Ui("obj_support_rows", active, 400f, 300f);
		dlg.trParentRows = rows.transform;
		dlg.objRowSelected = Scene.Selected(rows);
		dlg.objRowSample = Scene.Button(rows, "txt_support_row", null, "").gameObject;
	}

	static void Credits(GameObject canvas)
	{
		GameObject active;
		// Passing true also wires ShowEnd, which is sent when "show" becomes true.
		DialogCredits dlg = Scene.Dialog<DialogCredits>("dlg_credits", canvas, out active, true);
		dlg.allRows = Scene.Ui("obj_credits_rows", active, 800f, 600f).GetComponent<RectTransform>();
		dlg.rowSample = Scene.Text(active, "txt_credits_row_sample").gameObject;
		// The rows start at y -360, and the trigger strip sits at y 400.
		dlg.beginPosition = new Vector2(0f, -360f);
		// Scene.Ui already placed the strip at 0,0. Scene.At then moves it to y 400.
		GameObject top = Scene.At(Scene.Ui("obj_credits_collision", active, 800f, 10f), 0f, 400f);
		Scene.Add<BoxCollider2D>(top).isTrigger = true;
		// The 800 by 10 trigger is linked back to this dialog through dlgCredits.
		Scene.Add<DialogCreditsCollision>(top).dlgCredits = dlg;
		Scene.Button(active, "btn_credits_close", dlg.Hide, null, 560f, 300f);
	}

	static void Opening(GameObject canvas)
	{
		GameObject active;
		DialogOpening dlg = Scene.Dialog<DialogOpening>("dlg_opening", canvas, out active);
		Scene.Text(active, "txt_opening_caption", "str_opening_caption", 0f, 200f);
		Scene.Image(active, "spr_opening_goldkey", 40f, 40f, -100f, 60f);
		dlg.txtGoldkeyCount = Scene.Text(active, "txt_opening_goldkey_count", "", 0f, 60f);
		Scene.Image(active, "spr_opening_star", 40f, 40f, -100f, 0f);
		dlg.txtStarsCount = Scene.Text(active, "txt_opening_stars_count", "", 0f, 0f);
		Button open = Scene.Button(active, "btn_opening_open", dlg.TryOpenWorld, null, 0f, -100f);
		dlg.objOpenButton = open.gameObject;
		dlg.txtOpenCaption = Scene.Text(open.gameObject, "txt_opening_open", "str_opening_open");
		// mainRows holds the open button first and the close button second.
		dlg.mainRows = new System.Collections.Generic.List<GameObject>();
		dlg.mainRows.Add(open.gameObject);
		dlg.mainRows.Add(Scene.Button(active, "btn_opening_close", dlg.Hide, "str_opening_close", 0f, -180f).gameObject);
		dlg.objRowSelected = Scene.Selected(active);
	}

	static void Collection(GameObject canvas)
	{
		GameObject active;
		DialogCollection dlg = Scene.Dialog<DialogCollection>("dlg_collection", canvas, out active);
		dlg.objActive = active;
		Scene.Text(active, "txt_collection_caption", "str_collection_caption", 0f, 300f);
		dlg.txtCounterCraftedItem = Scene.Text(active, "txt_collection_counter", "", 300f, 300f);
		dlg.trContentCrafted = Scene.Ui("obj_collection_crafted", active, 1000f, 120f, 0f, 200f).transform;
		dlg.trContentItems = Scene.Ui("obj_collection_items", active, 1000f, 400f, 0f, -100f).transform;
		// The crafted-slot sample sits at y 200, level with its content area, and holds a 90 by 90
		// icon.
		GameObject crafted = Scene.Ui("obj_collection_crafted_sample", active, 100f, 100f, 0f, 200f);
		Scene.Image(crafted, "spr_slot_item_icon", 90f, 90f);
		dlg.objSlotCraftedSample = crafted;
		GameObject items = Scene.Ui("obj_collection_items_sample", active, 1000f, 110f, -400f, 0f);
		// The five icons go at x 100 to 500 inside the sample, which itself sits at x -400. The
		// craft button follows at x 700.
		for (int i = 1; i <= 5; i++) Scene.Image(items, "spr_slot_icon_" + i, 90f, 90f, 100f * i, 0f);
		GameObject craft = Scene.Button(items, "btn_slot_craft", null, null, 700f, 0f).gameObject;
		Scene.Anim(craft);
		Scene.Image(craft, "spr_slot_craft_goal_icon", 60f, 60f);
		Scene.Text(craft, "txt_slot_craft_price");
		Scene.Image(craft, "spr_slot_craft_key_icon", 30f, 30f);
		Scene.Text(craft, "txt_slot_craft", "str_collection_craft");
		dlg.objSlotItemsSample = items;
		dlg.objFrameSelected = Scene.Image(active, "spr_collection_frame", 100f, 100f).gameObject;
		Scene.Button(active, "btn_collection_close", dlg.Hide, null, 560f, 300f);
	}

	static void Quest(GameObject canvas)
	{
		GameObject active;
		DialogQuest dlg = Scene.Dialog<DialogQuest>("dlg_quest", canvas, out active);
		dlg.objActive = active;
		Scene.Text(active, "txt_quest_caption", "str_quest_caption", 0f, 300f);
		dlg.trContentRows = Scene.Ui("obj_quest_rows", active, 1000f, 600f).transform;
		GameObject row = Scene.Ui("obj_quest_row_sample", active, 1000f, 110f, 0f, 240f);
		Scene.Image(row, "spr_quest_icon", 90f, 90f, -440f, 0f);
		Scene.Text(row, "txt_quest_text", "", -100f, 0f);
		Scene.Text(row, "txt_quest_progress", "", 250f, 0f);
		Scene.Text(row, "txt_quest_reward", "", 350f, 0f);
		Scene.Button(row, "btn_quest_take", null, "str_quest_take", 440f, 0f);
		Scene.Image(row, "spr_quest_done", 60f, 60f, 440f, 0f);
		dlg.objRowSample = row;
		// This makes twenty sprites, named spr_quest_icon_0 through spr_quest_icon_19.
		dlg.sprIcons = Scene.Sprites("spr_quest_icon_", 20);
		dlg.objFrameSelected = Scene.Image(active, "spr_quest_frame", 1000f, 110f).gameObject;
		Scene.Button(active, "btn_quest_close", dlg.Hide, null, 560f, 300f);
	}

	static void Skins(GameObject canvas)
	{
		GameObject active;
		DialogSkins dlg = Scene.Dialog<DialogSkins>("dlg_skins", canvas, out active);
		dlg.objActive = active;
		Scene.Text(active, "txt_skins_caption", "str_skins_caption", 0f, 300f);
		dlg.trContentSkins = Scene.Ui("obj_skins_content", active, 1000f, 150f, 0f, 100f).transform;
		dlg.trContentFx = Scene.Ui("obj_fx_content", active, 1000f, 150f, 0f, -150f).transform;
		dlg.objSlotSkinSample = Slot(active, "obj_skin_slot_sample", -360f, 100f).gameObject;
		Scene.Image(dlg.objSlotSkinSample, "spr_slot_icon", 90f, 90f);
		dlg.objSlotFxSample = Slot(active, "obj_fx_slot_sample", -360f, -150f).gameObject;
		// The effect slot's icon is a RawImage with no sprite, unlike the skin slot's Image icon.
		Scene.Ui("spr_slot_icon", dlg.objSlotFxSample, 90f, 90f).AddComponent<RawImage>();
		dlg.objFrameSelected = Scene.Image(active, "spr_skins_frame", 110f, 140f).gameObject;
		Scene.Button(active, "btn_skins_close", dlg.Hide, null, 560f, 300f);
	}

	/// <summary>
	/// A slot is an Image button with a price text 60 below its centre and a small marker at its
	/// top-right corner, at 40,40.
	/// </summary>
	static Button Slot(GameObject parent, string name, float x, float y)
	{
		Button slot = Scene.Button(parent, name, null, null, x, y);
		Scene.Text(slot.gameObject, "txt_slot_price", "", 0f, -60f);
		Scene.Image(slot.gameObject, "spr_slot_current", 20f, 20f, 40f, 40f);
		return slot;
	}
}
