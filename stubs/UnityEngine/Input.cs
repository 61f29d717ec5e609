// Stand-in for UnityEngine.Input: there is no device. No axis moves and no joystick or touch is present; no key
// is pressed unless the host or a test presses it with SetKey.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		private static readonly Dictionary<KeyCode, int> _downFrame = new Dictionary<KeyCode, int>();

		public static bool GetKey(KeyCode key) { return _held.Contains(key); }

		/// <summary>True during the frame after the key was set down.</summary>
		public static bool GetKeyDown(KeyCode key) { return _downFrame.TryGetValue(key, out int f) && f == Time.frameCount; }

		public static bool anyKeyDown
		{
			get
			{
				foreach (int f in _downFrame.Values) if (f == Time.frameCount) return true;
				return false;
			}
		}

		/// <summary>No stick or axis device: every axis rests at 0.</summary>
		public static float GetAxisRaw(string axisName) { return 0f; }

		/// <summary>No touch screen: no finger is down.</summary>
		public static int touchCount { get { return 0; } }

		/// <summary>No joystick is connected.</summary>
		public static string[] GetJoystickNames() { return new string[0]; }

		// ---- settable state for the host and tests ----
		/// <summary>Presses (true) or releases (false) a key; a press counts as "down" during the next frame.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && _held.Add(key)) _downFrame[key] = Time.frameCount + 1;
			else if (!pressed) _held.Remove(key);
		}

		internal static void Reset()
		{
			_held.Clear();
			_downFrame.Clear();
		}
	}

	public enum KeyCode
	{
		None,
		Tab,
		Return,
		Escape,
		BackQuote,
		Alpha0,
		Alpha1,
		Alpha2,
		Alpha3,
		M,
		Joystick1Button0,
		Joystick1Button1,
		Joystick1Button2,
		Joystick1Button3,
		Joystick1Button4,
		Joystick1Button5,
		Joystick1Button6,
		Joystick1Button7,
		Joystick1Button8,
		Joystick1Button9,
		Joystick1Button10,
		Joystick1Button11,
		Joystick1Button12,
		Joystick1Button13,
		Joystick1Button14,
		Joystick1Button15
	}
}
