// Stand-in for UnityEngine.Input: there is no device. No axis moves, no joystick is connected and no touch is
// present, and no key is pressed, unless the host or a test sets them (SetKey, SetAxis, SetJoystickNames).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		private static readonly Dictionary<KeyCode, int> _downFrame = new Dictionary<KeyCode, int>();
		private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		private static string[] _joystickNames = new string[0];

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

		/// <summary>The value SetAxis gave the axis; every other axis rests at 0.</summary>
		public static float GetAxisRaw(string axisName) { return _axes.TryGetValue(axisName, out float v) ? v : 0f; }

		/// <summary>No touch screen: no finger is down.</summary>
		public static int touchCount { get { return 0; } }

		/// <summary>The names of the connected joysticks (none unless SetJoystickNames connected some).</summary>
		public static string[] GetJoystickNames() { return (string[])_joystickNames.Clone(); }

		// ---- settable state for the host and tests ----
		/// <summary>Presses (true) or releases (false) a key; a press counts as "down" during the next frame.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && _held.Add(key)) _downFrame[key] = Time.frameCount + 1;
			else if (!pressed) _held.Remove(key);
		}

		/// <summary>Moves an axis (a stick, trigger or d-pad) to value; 0 puts it back at rest.</summary>
		public static void SetAxis(string axisName, float value) { _axes[axisName] = value; }

		/// <summary>Connects joysticks with these names (none disconnects them all).</summary>
		public static void SetJoystickNames(params string[] names) { _joystickNames = (string[])names.Clone(); }

		internal static void Reset()
		{
			_held.Clear();
			_downFrame.Clear();
			_axes.Clear();
			_joystickNames = new string[0];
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
