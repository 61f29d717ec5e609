// Replaces NGUI's UISlider for this project (NGUI itself is not here): a horizontal bar that keeps a value
// 0..1, scales its foreground to that share of fullSize's width, and tells eventReceiver through
// SendMessage(functionName, value) whenever the value changes. Dragging it moves the value by the
// dragged distance over its length.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public Transform foreground;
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
		if (enabled && fullSize.x > 0f) sliderValue += delta.x / fullSize.x;
	}

	void ShowValue()
	{
		if (foreground == null || fullSize == Vector2.zero) return;
		foreground.localScale = new Vector3(fullSize.x * _value, fullSize.y, foreground.localScale.z);
	}
}
