// Stand-in for Unity UI's graphics (Graphic, MaskableGraphic, Text, Image, RawImage): they hold what they would show.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>Base of the visible UI elements: a colour on a RectTransform.</summary>
	public abstract class Graphic : UIBehaviour
	{
		Color _color = Color.white;

		/// <summary>Tint of the element.</summary>
		public virtual Color color { get { return _color; } set { _color = value; } }

		/// <summary>The element's RectTransform.</summary>
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	/// <summary>A graphic that a mask can clip.</summary>
	public abstract class MaskableGraphic : Graphic
	{
	}

	/// <summary>A UI label.</summary>
	public class Text : MaskableGraphic
	{
		string _text = "";

		/// <summary>The shown string.</summary>
		public virtual string text { get { return _text; } set { _text = value ?? ""; } }
	}

	/// <summary>A UI image showing a sprite.</summary>
	public class Image : MaskableGraphic
	{
		/// <summary>The shown sprite.</summary>
		public Sprite sprite { get; set; }
	}

	/// <summary>A UI image showing part of a texture.</summary>
	public class RawImage : MaskableGraphic
	{
		/// <summary>The shown texture.</summary>
		public Texture texture { get; set; }
		/// <summary>The part of the texture shown, in normalized coordinates.</summary>
		public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
	}
}
