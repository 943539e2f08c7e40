using System.Runtime.InteropServices;
using UnityEngine;

// Calls to the operating system.
public static class SystemFunc
{
	private const uint MOUSEEVENTF_MOVE = 0x0001;

	[DllImport("user32.dll")]
	private static extern void mouse_event(uint flags, int dx, int dy, uint data, System.UIntPtr extra_info);

	// Tells the system the mouse moved by nothing, so the screen saver does not start while a gamepad is used.
	public static void MouseSendEvent()
	{
		if (Application.platform == RuntimePlatform.WindowsPlayer)
		{
			mouse_event(MOUSEEVENTF_MOVE, 0, 0, 0, System.UIntPtr.Zero);
		}
	}
}
