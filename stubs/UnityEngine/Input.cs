// Stand-in for Unity's input: Input (keys, buttons, axes the host sets through Engine), KeyCode, and the IMGUI Event, EventType and GUI.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static List<object> held = new List<object>(), down = new List<object>(), up = new List<object>(), nextDown = new List<object>(), nextUp = new List<object>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKey(string name) => held.Contains(name);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyDown(string name) => down.Contains(name);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static bool GetKeyUp(string name) => up.Contains(name);
		public static bool anyKeyDown => down.Count > 0;
		/// <summary>
		/// Returns the raw value, without the smoothing that Unity's GetAxis applies to keyboard
		/// axes.
		/// </summary>
		public static float GetAxis(string axisName) => GetAxisRaw(axisName);
		/// <summary>
		/// An axis the host never set reads 0 here, whereas Unity throws for an axis missing from
		/// its input settings.
		/// </summary>
		public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8 }

	public class Event
	{
		public EventType type;
		public KeyCode keyCode;
		public EventType rawType => type;
		public static Event current { get; internal set; }
	}

	public static class GUI
	{
		public static Color color = Color.white;
		/// <summary>
		/// Records the text in Engine.Labels instead of drawing it.
		/// </summary>
		public static void Label(Rect position, string text) => Engine.Labels.Add(text);
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim, DoubleQuote, Hash, Dollar, Percent, Ampersand, Quote, LeftParen, RightParen, Asterisk, Plus, Comma, Minus, Period, Slash,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon, Semicolon, Less, Equals, Greater, Question, At,
		LeftBracket = 91, Backslash, RightBracket, Caret, Underscore, BackQuote,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		LeftCurlyBracket, Pipe, RightCurlyBracket, Tilde, Delete,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		RightCommand, LeftCommand, LeftWindows, RightWindows, AltGr, Help = 315, Print, SysReq, Break, Menu,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
		JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
	}
}
