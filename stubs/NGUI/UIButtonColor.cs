// Replaces NGUI's UIButtonColor for this project (NGUI itself is not here): tints the widget on its object
// (or under it) with the hover colour while hovered, the pressed colour while pressed, and its default
// colour otherwise. The default is the widget's colour at start unless set.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public Color pressed = new Color(0.5f, 0.5f, 0.5f, 1f);

	Color _defaultColor = Color.white;
	bool _defaultSet;
	bool _hovered;

	public Color defaultColor
	{
		get { if (!_defaultSet) TakeDefault(); return _defaultColor; }
		set { _defaultColor = value; _defaultSet = true; }
	}

	void Start()
	{
		if (!_defaultSet) TakeDefault();
	}

	void OnHover(bool isOver)
	{
		_hovered = isOver;
		Show(isOver ? hover : defaultColor);
	}

	void OnPress(bool isPressed)
	{
		Show(isPressed ? pressed : (_hovered ? hover : defaultColor));
	}

	void TakeDefault()
	{
		UIWidget w = Target();
		if (w != null) _defaultColor = w.color;
		_defaultSet = true;
	}

	void Show(Color c)
	{
		UIWidget w = Target();
		if (enabled && w != null) w.color = c;
	}

	UIWidget Target()
	{
		UIWidget w = GetComponent<UIWidget>();
		return w != null ? w : GetComponentInChildren<UIWidget>();
	}
}
