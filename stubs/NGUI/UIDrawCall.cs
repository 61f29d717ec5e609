// Replaces NGUI's UIDrawCall for this project (NGUI itself is not here): only its clipping modes (the one
// the game names), which panels carry; nothing is drawn.
public static class UIDrawCall
{
	public enum Clipping
	{
		None,
	}
}
