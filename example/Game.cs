/*
 * Runs a game session for a text host. Start registers three scene builders with Engine, loads
 * "loading" and reports the first screen. Command turns one line into simulated input (keys, axes,
 * clicks, scrolls, waits, touch messages) and advances frames. After each command, Changes
 * compares the screen with snapshots kept in the static fields and prints only what differs;
 * Forget empties those snapshots so the next report is complete. All state is static, so Start
 * must run before any Command, and each Start resets it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The host's driver: starts the game at "loading", runs typed commands and tells what a player would see change.
public static class Game
{
	/// <summary>
	/// Returned for an unknown verb and for any number that fails to parse.
	/// </summary>
	public const string Help = "commands: press|hold|release <KeyCode or gamepad button>, axis <axis> <value>, click <button name or text>, scroll <scrollbar> <value>, wait <seconds>, enter|exit [<object>] <object or #tag>, tool <block>, land [<ground>], pause, resume, look, quit";

	/// <summary>
	/// Dialog name without its "_active" suffix, mapped to whether it was open at the last report.
	/// </summary>
	static Dictionary<string, bool> dialogs = new Dictionary<string, bool>();
	/// <summary>
	/// Last printed text, scrollbar value or playing state per component; replaced as a whole on
	/// each report, so components that are gone drop out.
	/// </summary>
	static Dictionary<Component, string> shown = new Dictionary<Component, string>();
	/// <summary>
	/// Last value per summary key written through Line; a null entry means the key was absent.
	/// </summary>
	static Dictionary<string, string> lines = new Dictionary<string, string>();
	/// <summary>
	/// "parent/name" strings of the marker objects seen at the last report.
	/// </summary>
	static HashSet<string> marks = new HashSet<string>();
	/// <summary>
	/// Credits rows at or above the top collider, so each upward crossing sends one message.
	/// </summary>
	static HashSet<Collider2D> passed = new HashSet<Collider2D>();
	/// <summary>
	/// Scene name and root object at the last report; a change in either one makes Changes print a
	/// full report.
	/// </summary>
	static string scene;
	static GameObject sceneRoot;
	/// <summary>
	/// How many Engine.Log entries have been printed already.
	/// </summary>
	static int logCount;

	/// <summary>
	/// Clearing scene to null makes the first Changes see a new scene, so it prints "scene:
	/// loading" and the full state.
	/// </summary>
	public static string Start(string data_path)
	{
		Engine.Reset();
		Engine.DataPath = data_path;
		Engine.AddScene("loading", LoadingScene.Build);
		Engine.AddScene("menu", MenuScene.Build);
		Engine.AddScene("level", LevelScene.Build);
		// Drops snapshots and crossed rows left by an earlier session.
		Forget();
		passed.Clear();
		scene = null;
		logCount = 0;
		SceneManager.LoadScene("loading");
		Frame();
		return Changes();
	}

	// Runs one command line; returns what changed on screen (or why the command did nothing).
	public static string Command(string line)
	{
		// Runs of spaces collapse, and rest rejoins the words after the verb with single spaces;
		// "click  Play   Game" gives rest "Play Game".
		string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return string.Empty;
		string rest = string.Join(" ", words.Skip(1));
		string result = null;
		try
		{
			switch (words[0])
			{
				// Down, frame, up, frame: scripts get one frame with the key held and one after it
				// is let go.
				case "press":
					Key(rest, true);
					Frame();
					Key(rest, false);
					Frame();
					break;
				case "hold":
					Key(rest, true);
					Frame();
					break;
				case "release":
					Key(rest, false);
					Frame();
					break;
				case "axis":
					// The last word is the value and the words between verb and value form the
					// axis name; "axis Horizontal -1" sets "Horizontal" to -1. A bare "axis"
					// parses "axis" as the number and falls to Help.
					Engine.SetAxis(string.Join(" ", words.Skip(1).Take(words.Length - 2)), Number(words[words.Length - 1]));
					Frame();
					break;
				case "click":
					result = Click(rest);
					break;
				case "scroll":
					result = Scroll(string.Join(" ", words.Skip(1).Take(words.Length - 2)), Number(words[words.Length - 1]));
					break;
				case "wait":
					// One frame per 0.02 s: "wait 1" runs 50 frames, and the 0.0001 margin stops
					// float rounding from adding a 51st; zero or negative runs none.
					for (float time = Number(rest); time > 0.0001f; time -= 0.02f) Frame();
					break;
				case "enter":
				case "exit":
					// With three or more words, words[1] is the mover and the last word the
					// target, and any words between are ignored; with two words the mover is null,
					// which Trigger reads as the player's active collider.
					result = Trigger(words[0] == "enter" ? "OnTriggerEnter2D" : "OnTriggerExit2D", words.Length > 2 ? words[1] : null, words[words.Length - 1]);
					break;
				case "tool":
					GameObject item = FindObj("player_item");
					// The tool's object (player_item's first child) touches the named block; this
					// always sends an enter, never an exit.
					result = item == null || item.transform.childCount == 0 ? "no tool in hand" : Trigger("OnTriggerEnter2D", item.transform.GetChild(0).name, rest);
					break;
				case "land":
					result = Land(rest);
					break;
				case "pause":
					Engine.ApplicationPause(true);
					Frame();
					break;
				case "resume":
					Engine.ApplicationPause(false);
					Frame();
					break;
				case "look":
					// Clearing the snapshots makes the Changes below print the whole current
					// state.
					Forget();
					result = "scene: " + scene;
					break;
				case "quit":
					// Returns before Changes, so nothing is reported.
					return "quit";
				default:
					return Help;
			}
		}
		catch (FormatException)
		{
			return Help;
		}
		string changes = Changes();
		// The command's own message comes first; TrimEnd removes the dangling newline when there
		// are no changes.
		return result == null ? changes : (result + "\n" + changes).TrimEnd('\n');
	}

	// One frame, then the touches the host plays for the engine: a credits row passing the credits' top collider.
	static void Frame()
	{
		Engine.Frame();
		// The list is built before any message is sent, so handlers cannot change the sequence
		// being walked.
		foreach (DialogCreditsCollision top in Active().Select(obj => obj.GetComponent<DialogCreditsCollision>()).Where(c => c != null).ToList())
		{
			foreach (BoxCollider2D row in top.dlgCredits.allRows.GetComponentsInChildren<BoxCollider2D>())
			{
				// A row is inside once its y reaches the top collider's y; falling back below
				// removes it from passed, so a later rise sends the message again.
				bool inside = row.transform.position.y >= top.transform.position.y;
				if (inside && !passed.Contains(row)) top.gameObject.SendMessage("OnTriggerEnter2D", row);
				if (inside) passed.Add(row);
				else passed.Remove(row);
			}
		}
	}

	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	static void Key(string name, bool down)
	{
		KeyCode key = KeyCode.None;
		// Enum.TryParse also accepts numeric strings, so names that start with a digit are kept as
		// button names; matching is case-insensitive, so "space" becomes KeyCode.Space.
		bool isKey = name.Length > 0 && Enum.TryParse(name, true, out key) && Enum.IsDefined(typeof(KeyCode), key) && !char.IsDigit(name[0]);
		if (isKey && down) Engine.Press(key);
		else if (isKey) Engine.Release(key);
		else if (down) Engine.Press(name);
		else Engine.Release(name);
	}

	static IEnumerable<GameObject> Active()
	{
		// Leaves out destroyed objects (which compare equal to null) and objects hidden by
		// themselves or by a parent.
		return Engine.AllObjects.Where(obj => obj != null && obj.activeInHierarchy);
	}

	// By name, or the first object with a tag ("#EndLevel").
	static GameObject FindObj(string name)
	{
		// A tag match looks only at active objects; a name match prefers an active object and then
		// falls back to any object, including inactive ones.
		if (name.StartsWith("#")) return Active().FirstOrDefault(obj => obj.tag == name.Substring(1));
		return Active().FirstOrDefault(obj => obj.name == name) ?? Engine.AllObjects.FirstOrDefault(obj => obj != null && obj.name == name);
	}

	// The objects in drawing order (depth first, children after their parent), for what covers what.
	static List<GameObject> DrawOrder()
	{
		List<GameObject> order = new List<GameObject>();
		// Roots keep Engine.AllObjects' order; an object later in the list is drawn over earlier
		// ones.
		foreach (GameObject root in Engine.AllObjects.Where(obj => obj != null && obj.transform.parent == null)) AddTree(root.transform, order);
		return order;
	}

	static void AddTree(Transform tr, List<GameObject> order)
	{
		order.Add(tr.gameObject);
		for (int i = 0; i < tr.childCount; i++) AddTree(tr.GetChild(i), order);
	}

	static bool IsInside(Transform tr, Transform root)
	{
		// True when tr is root itself or any descendant of it.
		for (; tr != null; tr = tr.parent) if (tr == root) return true;
		return false;
	}

	// A mouse click on a button found by its object's name, or by the text it shows: its listeners run in a frame, then one more frame passes (as for a key's press).
	static string Click(string name)
	{
		List<Button> buttons = Active().Select(obj => obj.GetComponent<Button>()).Where(btn => btn != null).ToList();
		// An exact object-name match wins over a text match; the text search also looks in
		// inactive Text children.
		Button button = buttons.FirstOrDefault(btn => btn.gameObject.name == name)
			?? buttons.FirstOrDefault(btn => btn.GetComponentsInChildren<Text>(true).Any(txt => txt.text == name));
		if (button == null) return "no button " + name;
		List<GameObject> order = DrawOrder();
		int index = order.IndexOf(button.gameObject);
		// The cover is the last active lock or open dialog drawn after the button that does not
		// contain it; a button inside an open dialog is therefore not covered by that dialog.
		GameObject cover = order.Skip(index + 1).LastOrDefault(obj => obj.activeInHierarchy && !IsInside(button.transform, obj.transform)
			&& (obj.name == "Lock" || obj.name == "spr_pause_lock" || obj.name.StartsWith("dlg_") && obj.name.EndsWith("_active")));
		// Covering is checked before interactable, so a covered, disabled button reports the
		// cover.
		if (cover != null) return name + " is covered by " + cover.name;
		if (!button.interactable || !button.enabled) return name + " is not clickable";
		Engine.MouseUp(button.onClick.Invoke);
		Frame();
		Frame();
		return null;
	}

	static string Scroll(string name, float value)
	{
		GameObject obj = FindObj(name);
		Scrollbar bar = obj == null ? null : obj.GetComponent<Scrollbar>();
		// When obj is null, bar is null too and the check stops before reading
		// obj.activeInHierarchy.
		if (bar == null || !obj.activeInHierarchy) return "no scrollbar " + name;
		Engine.MouseUp(() => bar.value = value);
		Frame();
		Frame();
		return null;
	}

	static GameObject Player()
	{
		// Reaches the player through GameController.objPlayer on obj_common; returns null in
		// scenes without them.
		GameObject common = GameObject.Find("obj_common");
		GameController controller = common == null ? null : common.GetComponent<GameController>();
		return controller == null ? null : controller.objPlayer;
	}

	// The player's collider in use: the active child of player_colliders.
	static GameObject PlayerCollider()
	{
		// GameObject.Find returns only active objects, so this is null while the player is hidden.
		GameObject colliders = GameObject.Find("player_colliders");
		if (colliders == null) return null;
		foreach (Transform child in colliders.transform) if (child.gameObject.activeSelf) return child.gameObject;
		return null;
	}

	// Who hears of a touch: the collider's object and the object of the body it moves with, as in Unity.
	static List<GameObject> Receivers(GameObject obj)
	{
		List<GameObject> list = new List<GameObject> { obj };
		// Walks up from the collider's own object and stops at the first Rigidbody2D; a body on
		// the collider's own object is not listed twice, and with no body only obj hears.
		for (Transform tr = obj.transform; tr != null; tr = tr.parent)
		{
			if (tr.GetComponent<Rigidbody2D>() != null)
			{
				if (tr.gameObject != obj) list.Add(tr.gameObject);
				break;
			}
		}
		return list;
	}

	static string Trigger(string message, string mover_name, string target_name)
	{
		GameObject mover = mover_name == null ? PlayerCollider() : FindObj(mover_name);
		GameObject target = FindObj(target_name);
		if (mover == null) return "no " + (mover_name ?? "player");
		if (target == null) return "no " + target_name;
		// Each side uses the first enabled collider in its hierarchy.
		Collider2D moverCollider = mover.GetComponentsInChildren<Collider2D>().FirstOrDefault(c => c.enabled);
		Collider2D targetCollider = target.GetComponentsInChildren<Collider2D>().FirstOrDefault(c => c.enabled);
		if (moverCollider == null || targetCollider == null) return "no collider on " + (moverCollider == null ? mover.name : target.name) + " is on";
		// Both directions are sent, each side receiving the other's collider as Unity does for a
		// pair, then one frame runs.
		foreach (GameObject obj in Receivers(moverCollider.gameObject)) obj.SendMessage(message, targetCollider);
		foreach (GameObject obj in Receivers(targetCollider.gameObject)) obj.SendMessage(message, moverCollider);
		Frame();
		return null;
	}

	// A hard landing: the player falls fast, then hits the ground (the named object or the first ground collider).
	static string Land(string ground_name)
	{
		GameObject player = Player();
		GameObject collider = PlayerCollider();
		// An empty name takes the first active object tagged GroundCollider.
		GameObject ground = ground_name != string.Empty ? FindObj(ground_name) : Active().FirstOrDefault(obj => obj.tag == "GroundCollider");
		Collider2D groundCollider = ground == null ? null : ground.GetComponentsInChildren<Collider2D>().FirstOrDefault(c => c.enabled);
		if (player == null || collider == null) return "no player";
		if (groundCollider == null) return "no ground";
		Rigidbody2D body = player.GetComponent<Rigidbody2D>();
		// -30 is below PlayerBody's hardLanding of -25, so that frame keeps the fall speed instead
		// of zeroing it when ground is met.
		body.velocity = new Vector2(body.velocity.x, -30f);
		Frame();
		// The collision carries the velocity measured after that frame.
		Collision2D collision = new Collision2D(groundCollider, body.velocity);
		foreach (GameObject obj in Receivers(collider)) obj.SendMessage("OnCollisionEnter2D", collision);
		// Stops the fall after the collision is delivered, so the next frame starts from rest
		// vertically.
		body.velocity = new Vector2(body.velocity.x, 0f);
		Frame();
		return null;
	}

	// What changed on screen since the last call: scene, dialogs, texts and values, sounds, selection, level buttons, player.
	static string Changes()
	{
		StringBuilder sb = new StringBuilder();
		string current = SceneManager.GetActiveScene().name;
		GameObject root = GameObject.Find("obj_game_root");
		// Comparing the root object as well catches a reload of the same scene; an extra frame
		// runs before the new state is read.
		if (current != scene || root != sceneRoot)
		{
			Frame();
			scene = current;
			sceneRoot = GameObject.Find("obj_game_root");
			sb.AppendLine("scene: " + scene);
			Forget();
		}
		Dictionary<Component, string> now = new Dictionary<Component, string>();
		foreach (GameObject obj in Engine.AllObjects.Where(o => o != null))
		{
			if (obj.name.StartsWith("dlg_") && obj.name.EndsWith("_active"))
			{
				// Removes the 7-character "_active"; "dlg_pause_active" gives "dlg_pause".
				string dialog = obj.name.Substring(0, obj.name.Length - 7);
				bool open = obj.activeInHierarchy;
				bool was;
				// A known dialog is reported when its state flips; one seen for the first time is
				// reported only if it is open.
				if (dialogs.TryGetValue(dialog, out was) ? was != open : open) sb.AppendLine("dialog " + dialog + (open ? " opened" : " closed"));
				dialogs[dialog] = open;
			}
			// This runs after the dialog check, so a dialog closing is still noticed; level button
			// labels are left to Levels.
			if (!obj.activeInHierarchy || obj.name.StartsWith("txt_btn_lvl_")) continue;
			foreach (Text txt in obj.GetComponents<Text>()) now[txt] = txt.text;
			foreach (Scrollbar bar in obj.GetComponents<Scrollbar>()) now[bar] = bar.value.ToString("0.##", CultureInfo.InvariantCulture);
			foreach (AudioSource source in obj.GetComponents<AudioSource>())
			{
				now[source] = source.isPlaying ? "playing" : "stopped";
				string old;
				// Printed when a source starts playing since the last report, including a source
				// never seen before.
				if (source.isPlaying && (!shown.TryGetValue(source, out old) || old != "playing")) sb.AppendLine("sound: " + obj.name);
			}
		}
		// A root "fx_respawn(Clone)" becomes "fx_respawn"; equal strings merge in the set, so two
		// copies count as one mark.
		HashSet<string> marksNow = new HashSet<string>(Active().Where(obj => obj.name.EndsWith("_sing") || obj.name.EndsWith("_done") || obj.name == "spr_slot_current" || obj.name == "spr_pause_lock" || obj.name.StartsWith("fx_") && obj.transform.parent == null)
			.Select(obj => (obj.transform.parent == null ? string.Empty : obj.transform.parent.name + "/") + obj.name.Replace("(Clone)", string.Empty)));
		foreach (string mark in marksNow.Except(marks)) sb.AppendLine("mark shown: " + mark);
		foreach (string mark in marks.Except(marksNow)) sb.AppendLine("mark hidden: " + mark);
		marks = marksNow;
		foreach (KeyValuePair<Component, string> pair in now)
		{
			string old;
			// Sounds were reported above, and empty texts are stored but never printed, so a text
			// that reappears prints again.
			if (pair.Key is AudioSource || pair.Value == string.Empty) continue;
			// Line breaks are shown as " / " so each change stays on one output line.
			if (!shown.TryGetValue(pair.Key, out old) || old != pair.Value) sb.AppendLine(pair.Key.gameObject.name.Replace("(Clone)", string.Empty) + ": " + pair.Value.Replace("\n", " / "));
		}
		shown = now;
		Line(sb, "volume", Volumes());
		string panels = string.Join(", ", Active().Where(obj => obj.name.StartsWith("btn_panel_")).Select(obj => obj.name.Substring(10)));
		// Shown only where int_panel_quest exists; Substring(10) strips "btn_panel_", and no such
		// buttons gives "none".
		Line(sb, "side panels", GameObject.Find("int_panel_quest") == null ? null : panels == string.Empty ? "none" : panels);
		Line(sb, "levels", Levels());
		Line(sb, "selected", Selected());
		Line(sb, "current profile", Selected("spr_profile_current"));
		Line(sb, "player", PlayerState());
		Line(sb, "level", LevelScene.State());
		Line(sb, "things", LevelScene.Things());
		Line(sb, "places", LevelScene.Places());
		Line(sb, "background", LevelScene.Background());
		Line(sb, "decor", LevelScene.Decor());
		Line(sb, "collection", Collected());
		Line(sb, "steam", Steam());
		DialogCredits credits = Active().Select(obj => obj.GetComponent<DialogCredits>()).FirstOrDefault(c => c != null && c.allRows.gameObject.activeInHierarchy);
		Line(sb, "credits rolled", credits == null ? null : credits.allRows.anchoredPosition.y.ToString("0", CultureInfo.InvariantCulture));
		// Prints only the log entries added since the last report.
		for (; logCount < Engine.Log.Count; logCount++) sb.AppendLine("log: " + Engine.Log[logCount]);
		return sb.ToString().TrimEnd('\n');
	}

	// Forgets what was shown, so that the next Changes tells everything.
	static void Forget()
	{
		dialogs.Clear();
		shown.Clear();
		lines.Clear();
		marks.Clear();
	}

	static void Line(StringBuilder sb, string key, string value)
	{
		string old;
		// A null value is stored but not printed, so a key that disappears and comes back with the
		// same value prints again.
		if (value != null && (!lines.TryGetValue(key, out old) || old != value)) sb.AppendLine(key + ": " + value);
		lines[key] = value;
	}

	static string Volumes()
	{
		GameObject sounds = GameObject.Find("obj_sounds");
		if (sounds == null) return null;
		// One entry per tag, using the volume of the first source in that group; inactive sources
		// count.
		return string.Join(", ", sounds.GetComponentsInChildren<AudioSource>(true).GroupBy(source => source.gameObject.tag)
			.Select(group => group.Key + " " + group.First().volume.ToString("0.##", CultureInfo.InvariantCulture)));
	}

	// The menu's level buttons: which are open, their stars, the locked worlds.
	static string Levels()
	{
		// Star and key objects share the "btn_lvl_" prefix, so they are excluded here.
		List<GameObject> buttons = Active().Where(obj => obj.name.StartsWith("btn_lvl_") && !obj.name.Contains("_star_") && !obj.name.StartsWith("btn_lvl_key_")).ToList();
		if (buttons.Count == 0) return null;
		List<int> open = new List<int>();
		List<string> stars = new List<string>();
		foreach (GameObject obj in buttons)
		{
			// Substring(8) strips "btn_lvl_"; "btn_lvl_12" gives 12.
			int number = int.Parse(obj.name.Substring(8));
			if (obj.GetComponent<Button>().interactable) open.Add(number);
			// A star counts as earned only when its image shows the sprite named spr_star_active.
			int count = obj.GetComponentsInChildren<Image>().Count(img => img.gameObject.name.Contains("_star_") && img.sprite != null && img.sprite.name == "spr_star_active");
			if (count > 0) stars.Add(number + ":" + count);
		}
		List<int> keys = Active().Where(obj => obj.name.StartsWith("btn_lvl_key_")).Select(obj => int.Parse(obj.name.Substring(12))).ToList();
		// The world is the second underscore-separated part: "scr_3_lock" gives "3".
		string locks = string.Join(" ", Active().Where(obj => obj.name.StartsWith("scr_") && obj.name.EndsWith("_lock")).Select(obj => obj.name.Split('_')[1]));
		return buttons.Count + " buttons, open " + Ranges(open) + (stars.Count > 0 ? ", stars " + string.Join(" ", stars) : string.Empty)
			+ (keys.Count > 0 ? ", keys " + Ranges(keys) : string.Empty) + (locks != string.Empty ? ", locked worlds " + locks : string.Empty);
	}

	static string Ranges(List<int> numbers)
	{
		List<string> parts = new List<string>();
		// Sorts the caller's list in place; [1,2,3,5,7,8] becomes "1-3,5,7-8", and an empty list
		// gives "none".
		numbers.Sort();
		for (int i = 0; i < numbers.Count; i++)
		{
			int first = numbers[i];
			while (i + 1 < numbers.Count && numbers[i + 1] == numbers[i] + 1) i++;
			parts.Add(first == numbers[i] ? first.ToString() : first + "-" + numbers[i]);
		}
		return parts.Count == 0 ? "none" : string.Join(",", parts);
	}

	// What the selection frame on top marks (its parent, or the button or row at its place in the same dialog); the current profile's marker.
	static string Selected(string frame_name = null)
	{
		// The last active frame in draw order is the one on top.
		GameObject frame = DrawOrder().LastOrDefault(obj => obj.activeInHierarchy && (frame_name != null ? obj.name == frame_name
			: obj.name == "spr_row_selected" || obj.name.StartsWith("spr_") && obj.name.EndsWith("_frame")));
		if (frame == null) return null;
		GameObject mark = frame.transform.parent.gameObject;
		// An offset frame, or one whose parent is a canvas, dialog or obj_ container, sits beside
		// its target; the target is then the last button or scrollbar at the same y (within 0.01)
		// inside the same dialog, and, for the default frames, at the same x too.
		if (frame.transform.localPosition != Vector3.zero || mark.GetComponent<Canvas>() != null || mark.name.EndsWith("_active") || mark.name.StartsWith("obj_"))
		{
			Transform dialog = frame.transform;
			while (dialog != null && !dialog.name.EndsWith("_active")) dialog = dialog.parent;
			mark = DrawOrder().LastOrDefault(obj => obj != frame && obj.activeInHierarchy && (dialog == null || IsInside(obj.transform, dialog)) && (obj.GetComponent<Button>() != null || obj.GetComponent<Scrollbar>() != null)
				&& Mathf.Abs(obj.transform.position.y - frame.transform.position.y) < 0.01f && (frame_name != null || Mathf.Abs(obj.transform.position.x - frame.transform.position.x) < 0.01f));
		}
		if (mark == null) return null;
		// A Text on the mark itself is reported by its text alone.
		if (mark.GetComponent<Text>() != null) return mark.GetComponent<Text>().text;
		// When several active objects share the name, the parent's name is prefixed to tell them
		// apart.
		string name = Active().Count(obj => obj.name == mark.name) > 1 ? mark.transform.parent.name + "/" + mark.name : mark.name;
		Text txt = mark.GetComponentInChildren<Text>();
		// Adds the label text in brackets, except for level buttons, whose numbers Levels already
		// reports.
		return txt != null && txt.text != string.Empty && !mark.name.StartsWith("btn_lvl_") ? name + " (" + txt.text + ")" : name;
	}

	static string PlayerState()
	{
		GameObject player = Player();
		if (player == null) return null;
		PlayerController controller = GameObject.Find("obj_common").GetComponent<PlayerController>();
		PlayerController.AllowedData parts = controller.GetAllowed();
		Vector2 velocity = player.GetComponent<Rigidbody2D>().velocity;
		Transform head = player.transform.Find("player_center/skull/head");
		// Item holds the tool number, so 4 prints " tool4"; a negative x scale means facing left.
		return "parts skull" + (parts.Trunk ? " body" : "") + (parts.Hands ? " hands" : "") + (parts.Foots ? " feet" : "") + (parts.Item != 0 ? " tool" + parts.Item : "")
			+ ", position " + Vec(player.transform.position) + ", velocity " + Vec(velocity) + ", facing " + (player.transform.localScale.x < 0 ? "left" : "right")
			+ (head == null ? string.Empty : ", head " + head.GetComponent<SpriteRenderer>().sprite.name) + (player.activeInHierarchy ? string.Empty : ", gone");
	}

	public static string Vec(Vector2 v)
	{
		// At most two decimals with a dot separator, e.g. "(1.5, -0.33)".
		return "(" + v.x.ToString("0.##", CultureInfo.InvariantCulture) + ", " + v.y.ToString("0.##", CultureInfo.InvariantCulture) + ")";
	}

	// The stats the Steam stand-in holds.
	static string Steam()
	{
		string stats = string.Join(", ", Steamworks.SteamUserStats.Held.Select(stat => stat.Key + " " + stat.Value));
		// Each held stat prints as "key value"; an empty set prints "none".
		return stats == string.Empty ? "none" : stats;
	}

	// The parts DialogCollection shows gathered (coloured white) on each item's row.
	static string Collected()
	{
		GameObject items = GameObject.Find("dlg_collection_active/obj_collection_items");
		if (items == null) return null;
		List<string> rows = new List<string>();
		foreach (Transform slot in items.transform)
		{
			// An icon counts as gathered only when its red channel is exactly 1; Substring(14)
			// strips "spr_slot_icon_".
			string parts = string.Join(",", slot.GetComponentsInChildren<Image>().Where(img => img.name.StartsWith("spr_slot_icon_") && img.color.r == 1f).Select(img => img.name.Substring(14)));
			// The item number is the slot name's text after its first 11 characters, plus one;
			// inactive slots are skipped.
			if (slot.gameObject.activeSelf && parts != string.Empty) rows.Add("item " + (int.Parse(slot.name.Substring(11)) + 1) + " parts " + parts);
		}
		return rows.Count == 0 ? "no parts" : string.Join("; ", rows);
	}
}
