using UnityEngine;

/// <summary>
/// A control that InputManager keeps in its key receiver list and tells about each key press.
/// </summary>
public interface IKeyboardReceiver
{
	GameObject gameObject { get; }

	void OnKey(KeyCode key);
}
