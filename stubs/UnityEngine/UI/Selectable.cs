// Stand-in for UnityEngine.UI controls (Unity engine): Selectable, Button, InputField, Slider. They keep
// state and raise their UnityEvents as Unity does: Button.onClick on a pointer click while active and
// interactable; Slider.onValueChanged when the (clamped) value changes; InputField.onValueChanged when its
// text changes and onEndEdit when editing ends (the stand-in member TypeAndEndEdit does what a user typing
// and leaving the field does, applying onValidateInput and characterLimit per character).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private Transition m_Transition = Transition.ColorTint;

		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
		/// <summary>
		/// The transition is only stored: unlike Unity, no colour tint, sprite swap or animation is
		/// applied when the state changes.
		/// </summary>
		public Transition transition { get => m_Transition; set => m_Transition = value; }

		public virtual bool IsInteractable() => m_Interactable;

		public virtual void Select()
		{
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}
	}

	public class InputField : Selectable
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private int m_CharacterLimit;
		[SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		public OnValidateInput onValidateInput { get; set; }
		public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
		public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		[field: NonSerialized] public bool isFocused { get; private set; }

		public int characterLimit
		{
			get => m_CharacterLimit;
			set
			{
				m_CharacterLimit = Math.Max(0, value);
				if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit) text = m_Text.Substring(0, m_CharacterLimit);
			}
		}

		public string text
		{
			get => m_Text;
			set
			{
				string v = value ?? string.Empty;
				if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
				if (v == m_Text) return;
				m_Text = v;
				m_OnValueChanged.Invoke(v);
			}
		}

		public override void Select()
		{
			base.Select();
			isFocused = true;
		}

		/// <summary>Stand-in: a user typing `typed` at the end of the field and then leaving it.</summary>
		public void TypeAndEndEdit(string typed)
		{
			isFocused = true;
			foreach (char c in typed ?? string.Empty)
			{
				if (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit) break;
				char added = onValidateInput != null ? onValidateInput(m_Text, m_Text.Length, c) : c;
				if (added == '\0') continue;
				text = m_Text + added;
			}
			isFocused = false;
			m_OnEndEdit.Invoke(m_Text);
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] private float m_MinValue;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] protected float m_Value;
		[SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, false); } }
		public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, false); } }

		public virtual float value
		{
			get => m_Value;
			set => Set(value, true);
		}

		protected virtual void Set(float input, bool sendCallback)
		{
			float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
			if (m_Value == v) return;
			m_Value = v;
			if (sendCallback) m_OnValueChanged.Invoke(v);
		}
	}
}
