// Stand-in for Unity's Application, Time, Screen, Debug and WWW (which reads a local file).
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Application
	{
		public static string dataPath => Engine.DataPath;
		public static string streamingAssetsPath => Engine.DataPath + "/StreamingAssets";
		public static string persistentDataPath => Engine.DataPath + "/Data";
		// The language a test set, else the machine's, as Unity reports the OS language: the UI culture's (LC_ALL, LC_MESSAGES or
		// LANG on Linux) by its English name; English when the culture is invariant (C, POSIX, unset) or its language not in the enum.
		public static SystemLanguage systemLanguage
		{
			get
			{
				if (Engine.Language.HasValue) return Engine.Language.Value;
				CultureInfo culture = CultureInfo.CurrentUICulture;
				while (culture.Parent.Name != string.Empty) culture = culture.Parent;
				SystemLanguage language;
				return Enum.TryParse(culture.EnglishName, out language) ? language : SystemLanguage.English;
			}
		}
		public static RuntimePlatform platform =>
			RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
			RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>
		/// Always 1920 by 1080, unlike Unity, which reports the real screen.
		/// </summary>
		public static int width => 1920;
		public static int height => 1080;
	}

	public static class Debug
	{
		public static void Log(object message) => Engine.Log.Add(message + "");
		public static void LogWarning(object message) => Engine.Log.Add(message + "");
		public static void LogError(object message) => Engine.Log.Add(message + "");
	}

	public class WWW : IDisposable
	{
		public readonly byte[] bytes;
		public bool isDone => true;
		/// <summary>
		/// Reads at once, unlike Unity's WWW, which finishes over later frames.
		/// </summary>
		public WWW(string url) { bytes = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url); }
		public void Dispose() { }
	}

	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
		Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
		Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}
}
