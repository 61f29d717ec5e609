// Stand-in for the MOGA gamepad plugin (MogaInput) that InputManager reads. No MOGA controller is
// ever connected: every axis reads 0 and every button is up.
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

	public static bool anyKeyDown
	{
		get { return false; }
	}

	public static int GetControllerState()
	{
		return MogaController.CONTROLLER_STATE_DISCONNECTED;
	}

	/// <summary>
	/// Names an axis of the controller; with none connected there is nothing to map it to.
	/// </summary>
	public static void RegisterInputAxis(string name, Axis axis)
	{
	}

	/// <summary>
	/// Names a button of the controller; with none connected there is nothing to map it to.
	/// </summary>
	public static void RegisterInputButton(string name, Control control)
	{
	}

	public static float GetAxis(string name)
	{
		return 0f;
	}

	public static bool GetButton(string name)
	{
		return false;
	}
}
