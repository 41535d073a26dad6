// Stand-in for the Unity engine's UI module (UnityEngine.UI: Graphic, Text, Image, Toggle,
// ToggleGroup) and RectTransformUtility: only the members the game's scripts and the host use.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1;
	}

	public class ToggleGroup : Behaviour
	{
		internal readonly List<Toggle> toggles = new List<Toggle>();
	}

	/// <summary>Of the toggles in one group, turning one on turns the others off.</summary>
	public class Toggle : Behaviour
	{
		bool _isOn;
		ToggleGroup _group;

		public Graphic graphic;

		public ToggleGroup group
		{
			get => _group;
			set
			{
				_group?.toggles.Remove(this);
				_group = value;
				_group?.toggles.Add(this);
			}
		}

		public bool isOn
		{
			get => _isOn;
			set
			{
				_isOn = value;
				if (value && _group != null)
				{
					foreach (var other in _group.toggles.Where(t => t != this))
					{
						other._isOn = false;
					}
				}
			}
		}
	}
}

namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => rect.rect.Contains(screenPoint);
	}
}
