// Replaces NGUI's UITooltip for this project (NGUI itself is not here): one tooltip label in the
// interface. ShowText shows the given text in it; null or empty hides it.
using UnityEngine;

public class UITooltip : MonoBehaviour
{
	static UITooltip _instance;

	public UILabel text;

	void Awake()
	{
		_instance = this;
	}

	public static void ShowText(string tooltipText)
	{
		if (_instance == null || _instance.text == null) return;
		bool show = !string.IsNullOrEmpty(tooltipText);
		_instance.text.text = show ? tooltipText : string.Empty;
		_instance.text.enabled = show;
	}
}
