// Replaces NGUI's UISlider for this project (NGUI itself is not here): a bar that keeps a value 0..1,
// scales its foreground to that share of fullSize along its direction, and tells eventReceiver through
// SendMessage(functionName, value) whenever the value changes. Dragging it moves the value by the
// dragged distance over its length.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public enum Direction
	{
		Horizontal,
		Vertical,
	}

	public Transform foreground;
	public Direction direction = Direction.Horizontal;
	/// <summary>Size of the foreground when full; taken from the foreground at start when left zero.</summary>
	public Vector2 fullSize = Vector2.zero;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	[SerializeField] float _value = 1f;

	public float sliderValue
	{
		get { return _value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == _value) return;
			_value = v;
			ShowValue();
			if (eventReceiver != null) eventReceiver.SendMessage(functionName, _value, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Start()
	{
		if (fullSize == Vector2.zero && foreground != null) fullSize = foreground.localScale;
		ShowValue();
	}

	void OnDrag(Vector2 delta)
	{
		float length = direction == Direction.Horizontal ? fullSize.x : fullSize.y;
		if (!enabled || length <= 0f) return;
		sliderValue += (direction == Direction.Horizontal ? delta.x : delta.y) / length;
	}

	void ShowValue()
	{
		if (foreground == null || fullSize == Vector2.zero) return;
		Vector3 s = foreground.localScale;
		if (direction == Direction.Horizontal) { s.x = fullSize.x * _value; s.y = fullSize.y; }
		else { s.x = fullSize.x; s.y = fullSize.y * _value; }
		foreground.localScale = s;
	}
}
