// Replaces NGUI's UILabel for this project (NGUI itself is not here): a widget that keeps its text,
// colour and line width. No font is here, so its printed size is measured with a fixed glyph width of
// half the line height; "[RRGGBB]" and "[-]" colour tags take no room, and lines wrap at lineWidth.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	/// <summary>Width of one glyph in line heights (there is no font to measure).</summary>
	const float GlyphWidth = 0.5f;
	static readonly Regex ColorTag = new Regex(@"\[([0-9A-Fa-f]{6}|-)\]");

	[SerializeField] string _text = string.Empty;
	int _lineWidth;

	public string text
	{
		get { return _text; }
		set { _text = value ?? string.Empty; }
	}

	/// <summary>Widest a line may be, in pixels; 0 means no wrapping.</summary>
	public int lineWidth
	{
		get { return _lineWidth; }
		set { _lineWidth = value; }
	}

	/// <summary>Printed size in line heights: (widest line, number of lines).</summary>
	public override Vector2 relativeSize
	{
		get
		{
			List<int> lines = LineLengths();
			int widest = 0;
			foreach (int n in lines) widest = Mathf.Max(widest, n);
			return new Vector2(Mathf.Max(widest, 1) * GlyphWidth, Mathf.Max(lines.Count, 1));
		}
	}

	/// <summary>Visible characters per printed line, after colour tags are removed and long lines are
	/// wrapped at spaces to fit lineWidth.</summary>
	List<int> LineLengths()
	{
		float glyph = GlyphWidth * Mathf.Abs(transform.localScale.x);
		int maxChars = _lineWidth > 0 && glyph > 0f ? Mathf.Max(1, Mathf.FloorToInt(_lineWidth / glyph)) : int.MaxValue;
		List<int> result = new List<int>();
		foreach (string line in ColorTag.Replace(_text, string.Empty).Split('\n'))
		{
			int length = 0;
			foreach (string word in line.Split(' '))
			{
				int w = word.Length;
				if (length > 0 && length + 1 + w > maxChars) { result.Add(length); length = 0; }
				else if (length > 0) length++;
				while (w > maxChars) { result.Add(maxChars); w -= maxChars; }
				length += w;
			}
			result.Add(length);
		}
		return result;
	}
}
