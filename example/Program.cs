using System;
using System.IO;

// The start: runs the game from "loading" and reads commands from standard input, one a line.
public static class Program
{
	public static void Main(string[] args)
	{
		string dataPath = args.Length > 0 ? Path.GetFullPath(args[0]) : FindAssets(Directory.GetCurrentDirectory()) ?? FindAssets(AppContext.BaseDirectory);
		if (dataPath == null)
		{
			Console.Error.WriteLine("src/Assets not found: give the data folder as the first argument");
			Environment.Exit(1);
		}
		Console.WriteLine(Game.Start(dataPath));
		Console.WriteLine(Game.Help);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string output = Game.Command(line);
			if (output == "quit") break;
			Console.WriteLine("> " + line.Trim());
			if (output != string.Empty) Console.WriteLine(output);
		}
	}

	// src/Assets of the repository holding the folder (or one of its parents).
	static string FindAssets(string dir)
	{
		for (DirectoryInfo info = new DirectoryInfo(dir); info != null; info = info.Parent)
		{
			string path = Path.Combine(info.FullName, "src", "Assets");
			if (Directory.Exists(Path.Combine(path, "Scripts"))) return path;
		}
		return null;
	}
}
