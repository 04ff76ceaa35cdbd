// Stand-in for the Unity engine's InputField: selecting, clicking or submitting it gives it the keyboard focus (isFocused from the next frame);
// while focused it takes the typed characters from Input.inputString ("\b" deletes one), Return ends the edit, Escape ends it and restores the
// text it had; its Text child shows the text and its placeholder shows while the text is empty.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[SerializeField] private Text m_TextComponent;

		[SerializeField] private Graphic m_Placeholder;

		[SerializeField] private string m_Text = string.Empty;

		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		private bool m_AllowInput;

		private bool m_ShouldActivateNextUpdate;

		private string m_OriginalText = string.Empty;

		public Text textComponent
		{
			get { return m_TextComponent; }
			set { m_TextComponent = value; UpdateLabel(); }
		}

		public Graphic placeholder
		{
			get { return m_Placeholder; }
			set { m_Placeholder = value; UpdateLabel(); }
		}

		public OnChangeEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public string text
		{
			get { return m_Text; }
			// Text set here is stored as given: there is no character limit or content-type
			// validation, which Unity's InputField applies when its text is set.
			set { SetText(value ?? string.Empty); }
		}

		public bool isFocused { get { return m_AllowInput; } }

		private void SetText(string _value)
		{
			if (m_Text == _value)
			{
				return;
			}
			m_Text = _value;
			UpdateLabel();
			m_OnValueChanged.Invoke(m_Text);
		}

		private void UpdateLabel()
		{
			if (m_TextComponent != null)
			{
				m_TextComponent.text = m_Text;
			}
			if (m_Placeholder != null)
			{
				m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			UpdateLabel();
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
			base.OnDisable();
		}

		public void ActivateInputField()
		{
			if (!isActiveAndEnabled || !IsInteractable() || m_AllowInput)
			{
				return;
			}
			m_ShouldActivateNextUpdate = true;
		}

		public void DeactivateInputField()
		{
			m_ShouldActivateNextUpdate = false;
			m_AllowInput = false;
		}

		private void LateUpdate()
		{
			if (m_ShouldActivateNextUpdate)
			{
				m_ShouldActivateNextUpdate = false;
				m_AllowInput = true;
				m_OriginalText = m_Text;
				return;
			}

			if (!m_AllowInput)
			{
				return;
			}

			if (Input.GetKeyDown(KeyCode.Escape))
			{
				SetText(m_OriginalText);
				DeactivateInputField();
				return;
			}

			string typed = m_Text;
			// Typed characters are only appended to the end, and a backspace only drops the last
			// one; there is no caret or selection, unlike Unity, which reads key events and
			// inserts or deletes at the caret.
			foreach (char c in Input.inputString)
			{
				if (c == '\b')
				{
					if (typed.Length > 0)
					{
						typed = typed.Substring(0, typed.Length - 1);
					}
				}
				else if (c == '\n' || c == '\r')
				{
					SetText(typed);
					DeactivateInputField();
					return;
				}
				else
				{
					typed += c;
				}
			}
			SetText(typed);

			if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
			{
				DeactivateInputField();
			}
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			ActivateInputField();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			if (!isFocused)
			{
				m_ShouldActivateNextUpdate = true;
			}
		}
	}
}
