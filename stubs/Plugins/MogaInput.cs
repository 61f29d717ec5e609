// Stand-in for the MOGA gamepad plugin (MogaInput) that InputManager reads. No MOGA controller is
// ever connected: registered axes read 0 and registered buttons are up.
using System;
using System.Collections.Generic;

public static class MogaInput
{
	public enum Axis
	{
		X,
		Y,
		Rz,
		Distance
	}

	public enum Control
	{
		A,
		B,
		X,
		Y,
		LeftBumper,
		RightBumper,
		LeftTrigger,
		RightTrigger,
		LeftStick,
		RightStick,
		Start,
		Select,
		DirectionUp,
		DirectionDown,
		DirectionLeft,
		DirectionRight
	}

	private static readonly Dictionary<string, Axis> _axes = new Dictionary<string, Axis>();
	private static readonly Dictionary<string, Control> _buttons = new Dictionary<string, Control>();

	public static bool anyKeyDown
	{
		get { return false; }
	}

	public static int GetControllerState()
	{
		return MogaController.CONTROLLER_STATE_DISCONNECTED;
	}

	public static void RegisterInputAxis(string name, Axis axis)
	{
		_axes[name] = axis;
	}

	public static void RegisterInputButton(string name, Control control)
	{
		_buttons[name] = control;
	}

	public static float GetAxis(string name)
	{
		if (!_axes.ContainsKey(name))
		{
			throw new ArgumentException("MOGA axis " + name + " is not registered");
		}
		return 0f;
	}

	public static bool GetButton(string name)
	{
		if (!_buttons.ContainsKey(name))
		{
			throw new ArgumentException("MOGA button " + name + " is not registered");
		}
		return false;
	}
}
