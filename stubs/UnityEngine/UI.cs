// Stand-in for the game engine's UI system (UnityEngine.UI, UnityEngine.EventSystems,
// UnityEngine.Events, CanvasGroup): texts, images, buttons and toggles with their state, the
// selected object of the event system, and the shadow vertex effect. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		[field: SerializeField] public float alpha { get; set; } = 1;
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => listeners.Add(call);
		public void RemoveListener(UnityAction call) => listeners.Remove(call);

		public void Invoke()
		{
			foreach (var call in listeners.ToArray()) call();
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		public GameObject currentSelectedGameObject { get; private set; }

		/// <summary>
		/// Only stores the object, unlike Unity, which also sends deselect and select events to the
		/// old and new objects.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

		void OnEnable()
		{
			if (current == null) current = this;
		}
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		[field: SerializeField] public Color color { get; set; } = Color.white;
	}

	public class TextGenerator
	{
		readonly Text text;

		internal TextGenerator(Text text) { this.text = text; }

		/// <summary>Best fit takes the font size within the best-fit range.</summary>
		public int fontSizeUsedForBestFit => text.resizeTextForBestFit ? Mathf.Clamp(text.fontSize, text.resizeTextMinSize, text.resizeTextMaxSize) : text.fontSize;
	}

	public class Text : Graphic
	{
		TextGenerator generator;

		[field: SerializeField] public string text { get; set; } = "";
		[field: SerializeField] public int fontSize { get; set; } = 14;
		[field: SerializeField] public bool resizeTextForBestFit { get; set; }
		[field: SerializeField] public int resizeTextMinSize { get; set; } = 10;
		[field: SerializeField] public int resizeTextMaxSize { get; set; } = 40;

		public TextGenerator cachedTextGenerator => generator ??= new TextGenerator(this);
	}

	public class Image : Graphic { }

	public class Selectable : UIBehaviour
	{
		protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

		[field: SerializeField] public bool interactable { get; set; } = true;

		protected SelectionState currentSelectionState { get; private set; }

		/// <summary>Makes this the event system's selected object.</summary>
		public virtual void Select()
		{
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (!interactable) return;
			currentSelectionState = SelectionState.Pressed;
			Select();
		}

		public virtual void OnPointerUp(PointerEventData eventData) => currentSelectionState = SelectionState.Normal;
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[field: SerializeField] public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Any pointer button clicks here, unlike Unity, which ignores all but the left button.
			if (IsActive() && interactable) onClick.Invoke();
		}
	}

	public class Toggle : Selectable
	{
		[SerializeField] bool on;

		/// <summary>Scene data: turning this toggle on turns the others of its group off.</summary>
		[field: SerializeField] public ToggleGroup group { get; set; }

		public bool isOn
		{
			get => on;
			set
			{
				// No change event fires here, unlike Unity's Toggle, which invokes onValueChanged
				// when the value changes.
				on = value;
				if (value && group != null)
					foreach (var other in Engine.ActiveComponents().OfType<Toggle>()) if (other != this && other.group == group) other.on = false;
			}
		}
	}

	public class ToggleGroup : UIBehaviour { }

	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
		public Vector2 uv0;
	}

	public class Shadow : UIBehaviour
	{
		[field: SerializeField] public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
		[field: SerializeField] public Vector2 effectDistance { get; set; } = new Vector2(1, -1);

		public virtual void ModifyVertices(List<UIVertex> verts)
		{
			if (IsActive()) ApplyShadow(verts, effectColor, 0, verts.Count, effectDistance.x, effectDistance.y);
		}

		/// <summary>Turns verts[start..end) into offset copies in the shadow colour and appends the
		/// original vertices after them, so the shadow is drawn first.</summary>
		protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			for (int i = start; i < end; i++)
			{
				UIVertex vertex = verts[i];
				verts.Add(vertex);
				vertex.position += new Vector3(x, y);
				vertex.color = color;
				verts[i] = vertex;
			}
		}
	}
}
