// Stand-in for the MOGA gamepad plugin's MogaController: its connection states.
public static class MogaController
{
	public const int CONTROLLER_STATE_DISCONNECTED = 0;
	public const int CONTROLLER_STATE_CONNECTED = 1;
}
