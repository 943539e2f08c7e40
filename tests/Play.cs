using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game from the host, in a data folder of its own (the shipped game data, saves kept between starts), and types commands.
static class Play
{
	public static string DataPath;

	// A new player: fresh saves, Steam stats cleared; the menu is shown.
	public static string NewGame(string steam_id = null)
	{
		// Each new game gets its own folder under the temp path, so no saves carry over from
		// earlier tests.
		DataPath = Path.Combine(Path.GetTempPath(), "skull-tests", Guid.NewGuid().ToString("N"));
		string assets = Path.Combine(DataPath, "StreamingAssets");
		Directory.CreateDirectory(assets);
		// Only top-level files are copied; subfolders of the shipped data are left out.
		foreach (string file in Directory.GetFiles(Shipped())) File.Copy(file, Path.Combine(assets, Path.GetFileName(file)));
		// A null id removes the variable for this process.
		Environment.SetEnvironmentVariable("STEAM_USER_ID", steam_id);
		Steamworks.SteamUserStats.ResetAllStats(true);
		return Restart();
	}

	// The program started again on the same saves.
	public static string Restart()
	{
		// A new process: Locking's static counter starts at 0 again (a test may end while a lock is held).
		typeof(Locking).GetField("lockCounter", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
		return Game.Start(DataPath) + "\n" + Do("wait 2");
	}

	public static string Do(params string[] commands)
	{
		// Each command's output, in the given order, one per line.
		return string.Join("\n", commands.Select(Game.Command));
	}

	// The save of the current profile, through the game's own parser.
	public static LevelXmlParser Save
	{
		get { return GameObject.Find("obj_global").GetComponent<LevelXmlParser>(); }
	}

	// Opens levels up to max_level in the save and gives gold keys, then starts the program again.
	public static string Progress(int max_level, int goldkeys = 0)
	{
		Save.UpdateValueSave("player_info", "max_level", max_level.ToString());
		GameObject.Find("model_goldkey").GetComponent<ModelGoldkey>().ChangeCount(goldkeys);
		return Restart();
	}

	// From the menu, starts a level through its button and the loading screen.
	public static string StartLevel(int number)
	{
		return Do("click btn_lvl_" + number, "wait 3");
	}

	public static T Get<T>(string name) where T : Component
	{
		GameObject obj = GameObject.Find(name);
		// Null when no object has that name or it lacks the component.
		return obj == null ? null : obj.GetComponent<T>();
	}

	public static string Text(string name)
	{
		return Get<Text>(name).text;
	}

	public static bool IsOpen(string dialog)
	{
		return GameObject.Find(dialog + "_active") != null;
	}

	static string Shipped()
	{
		// Walks up from the test binaries to the first folder holding the game sources; throws if
		// none does.
		for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
		{
			string path = Path.Combine(dir.FullName, "src", "Assets", "StreamingAssets");
			if (Directory.Exists(path)) return path;
		}
		throw new DirectoryNotFoundException("src/Assets/StreamingAssets");
	}
}
