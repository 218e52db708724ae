// Part of the Unity engine stand-in: canvases and UI graphics (Image, RawImage, Text) as plain state.
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public float planeDistance { get; set; } = 100;
		public float scaleFactor { get; set; } = 1;
		public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1;
		public bool interactable { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : EventSystems.UIBehaviour
	{
		static Material s_defaultMaterial;
		Material m_material;

		public Color color { get; set; } = Color.white;
		public RectTransform rectTransform => (RectTransform)transform;
		public virtual Material material { get { return m_material ?? defaultMaterial; } set { m_material = value; } }
		public virtual Material defaultMaterial => s_defaultMaterial ?? (s_defaultMaterial = new Material(Shader.Find("UI/Default")));
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		public Sprite sprite { get; set; }
		public Type type { get; set; }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
	}

	public class Text : MaskableGraphic
	{
		string m_text = "";

		public string text { get { return m_text; } set { m_text = value ?? ""; } }
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; }

		// Size estimates from the font size (nothing is drawn): a glyph about half an em wide, a line 1.15 em high;
		// rich-text tags take no room, lines wrap at the rectangle's width.
		float CharWidth => fontSize * 0.5f;
		string[] Lines => Regex.Replace(m_text, "<[^>]+>", "").Split('\n');

		public float preferredWidth => m_text.Length == 0 ? 0 : Lines.Max(l => l.Length) * CharWidth;

		public float preferredHeight
		{
			get
			{
				float width = rectTransform.rect.width;
				int perLine = width > 0 ? Math.Max(1, (int)(width / CharWidth)) : int.MaxValue;
				int lines = Lines.Sum(l => Math.Max(1, (l.Length + perLine - 1) / perLine));
				return m_text.Length == 0 ? 0 : lines * fontSize * 1.15f;
			}
		}
	}

	/// <summary>
	/// This stub clips nothing; Unity's RectMask2D hides the parts of child graphics that lie
	/// outside its rectangle.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class RectMask2D : EventSystems.UIBehaviour { }
}
