// Stand-in for NGUI's widgets (UIWidget, UISprite, UILabel) and their assets (UIAtlas, UIFont): plain state, text wrapped by a fixed glyph width.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Pivot pivot = Pivot.Center;

	public Transform cachedTransform
	{
		get { return transform; }
	}
}

public class UIAtlas : MonoBehaviour
{
}

public class UIFont : MonoBehaviour
{
}

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced }

	public UIAtlas atlas;
	public string spriteName;
	public Type type = Type.Simple;

	// Without sprite art only the whole-pixel placement is left to do.
	public void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
	}
}

// The label's scale is its font size in pixels, and lineWidth is in pixels too (0: no wrapping).
public class UILabel : UIWidget
{
	// Advance of one glyph, in font sizes.
	const float GlyphWidth = 0.5f;

	public UIFont font;
	public int lineWidth;
	public string text = "";

	public string processedText
	{
		get { return string.Join("\n", Wrap()); }
	}

	// Width and height of the wrapped text in font sizes: the widest line and the number of lines.
	public Vector2 relativeSize
	{
		get
		{
			List<string> lines = Wrap();
			int widest = 0;
			foreach (string line in lines)
			{
				widest = Math.Max(widest, line.Length);
			}
			return new Vector2(widest * GlyphWidth, string.IsNullOrEmpty(text) ? 0 : lines.Count);
		}
	}

	List<string> Wrap()
	{
		List<string> lines = new List<string>();
		float size = transform.localScale.x;
		int maxChars = lineWidth > 0 && size > 0f ? Math.Max(1, (int)(lineWidth / (size * GlyphWidth))) : int.MaxValue;
		foreach (string paragraph in (text ?? "").Split('\n'))
		{
			StringBuilder line = new StringBuilder();
			foreach (string word in paragraph.Split(' '))
			{
				if (line.Length > 0 && line.Length + 1 + word.Length > maxChars)
				{
					lines.Add(line.ToString());
					line.Clear();
				}
				else if (line.Length > 0)
				{
					line.Append(' ');
				}
				line.Append(word);
			}
			lines.Add(line.ToString());
		}
		return lines;
	}
}
