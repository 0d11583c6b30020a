// Stand-in for Unity UI's controls (Selectable, ColorBlock, Button, Slider, Toggle, ToggleGroup, Scrollbar, InputField): they hold their values and raise their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>The tints of a control in its states.</summary>
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
		public Color disabledColor { get; set; }

		/// <summary>Unity's default tints.</summary>
		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock { normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) };
			}
		}
	}

	/// <summary>Base of the controls the user can operate.</summary>
	public class Selectable : UIBehaviour
	{
		/// <summary>Whether the control accepts input.</summary>
		public bool interactable { get; set; } = true;
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
	}

	/// <summary>A push button.</summary>
	public class Button : Selectable
	{
		/// <summary>The event a click raises.</summary>
		public class ButtonClickedEvent : UnityEvent
		{
		}

		ButtonClickedEvent _onClick = new ButtonClickedEvent();

		/// <summary>Raised when the button is clicked.</summary>
		public ButtonClickedEvent onClick { get { return _onClick; } }
	}

	/// <summary>A slider between minValue and maxValue.</summary>
	public class Slider : Selectable
	{
		/// <summary>The event a value change raises.</summary>
		public class SliderEvent : UnityEvent<float>
		{
		}

		float _value, _min, _max = 1f;

		public SliderEvent onValueChanged { get; } = new SliderEvent();
		public float minValue { get { return _min; } set { _min = value; Set(_value); } }
		public float maxValue { get { return _max; } set { _max = value; Set(_value); } }

		/// <summary>The value, kept within [minValue, maxValue]; a change raises onValueChanged.</summary>
		public float value { get { return _value; } set { Set(value); } }

		void Set(float v)
		{
			v = Mathf.Clamp(v, _min, _max);
			if (v == _value)
				return;
			_value = v;
			onValueChanged.Invoke(v);
		}
	}

	/// <summary>An on/off switch, optionally one of a group.</summary>
	public class Toggle : Selectable
	{
		/// <summary>The event a change of isOn raises.</summary>
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		bool _isOn = true;
		ToggleGroup _group;

		public ToggleEvent onValueChanged { get; } = new ToggleEvent();

		/// <summary>The group in which only one toggle is on.</summary>
		public ToggleGroup group
		{
			get { return _group; }
			set
			{
				if (_group != null)
					_group.toggles.Remove(this);
				_group = value;
				if (_group != null)
				{
					_group.toggles.Add(this);
					if (_isOn)
						_group.TurnOthersOff(this);
				}
			}
		}

		/// <summary>Whether it is on; turning it on turns the others of its group off; a change raises onValueChanged.</summary>
		public bool isOn
		{
			get { return _isOn; }
			set
			{
				if (value == _isOn)
					return;
				if (!value && _group != null && !_group.allowSwitchOff && _group.toggles.TrueForAll(t => t == this || !t._isOn))
					return;
				_isOn = value;
				if (value && _group != null)
					_group.TurnOthersOff(this);
				onValueChanged.Invoke(value);
			}
		}
	}

	/// <summary>Keeps at most one of its toggles on.</summary>
	public class ToggleGroup : UIBehaviour
	{
		internal readonly List<Toggle> toggles = new List<Toggle>();

		/// <summary>Whether all toggles may be off.</summary>
		public bool allowSwitchOff { get; set; }

		internal void TurnOthersOff(Toggle on)
		{
			foreach (Toggle t in toggles.ToArray())
				if (t != on && t.isOn)
				{
					bool allow = allowSwitchOff;
					allowSwitchOff = true;
					t.isOn = false;
					allowSwitchOff = allow;
				}
		}
	}

	/// <summary>A scroll bar: its handle size, in [0, 1].</summary>
	public class Scrollbar : Selectable
	{
		float _size = 0.2f;

		public float size { get { return _size; } }
	}

	/// <summary>A text entry field.</summary>
	public class InputField : Selectable
	{
		string _text = "";
		Graphic _placeholder;

		/// <summary>The entered text.</summary>
		public string text { get { return _text; } set { _text = value ?? ""; } }

		/// <summary>The hint shown while the field is empty: a child "Placeholder" Text, made on first use as a new field in Unity has one.</summary>
		public Graphic placeholder
		{
			get
			{
				if (_placeholder == null)
				{
					GameObject go = new GameObject("Placeholder");
					go.transform.SetParent(transform, false);
					_placeholder = go.AddComponent<Text>();
				}
				return _placeholder;
			}
		}
	}
}
