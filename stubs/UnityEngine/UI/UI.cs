// Stand-in for the Unity engine: UnityEngine.UI controls. Setting a value fires onValueChanged only when it changes, as in Unity.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Canvas : Behaviour { }

	public class Text : MonoBehaviour {
		public string text { get; set; } = "";
	}

	public class Selectable : MonoBehaviour {
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable {
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		bool m_IsOn = true;
		public new bool isOn {
			get { return m_IsOn; }
			set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
		}
	}

	public class Slider : Selectable {
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		float m_Value, m_MinValue, m_MaxValue = 1;
		public float minValue { get { return m_MinValue; } set { if (m_MinValue == value) return; m_MinValue = value; set(m_Value); } }
		public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue == value) return; m_MaxValue = value; set(m_Value); } }
		public float value { get { return m_Value; } set { set(value); } }
		void set(float input) {
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_Value == v) return;
			m_Value = v;
			onValueChanged.Invoke(v);
		}
	}

	public class Dropdown : Selectable {
		[Serializable]
		public class OptionData {
			public string text { get; set; }
		}
		public class DropdownEvent : UnityEvent<int> { }
		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
		public Text captionText;
		List<OptionData> m_Options = new List<OptionData>();
		int m_Value;
		public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
		public int value {
			get { return m_Value; }
			set {
				if (value == m_Value || m_Options.Count == 0) return;
				m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				RefreshShownValue();
				onValueChanged.Invoke(m_Value);
			}
		}
		public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); RefreshShownValue(); }
		public void RefreshShownValue() {
			// With the index out of range the caption becomes empty here, where Unity clamps the
			// index and shows that option.
			if (captionText != null) captionText.text = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text ?? "" : "";
		}
	}

	public class InputField : Selectable {
		public class SubmitEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		/// <summary>
		/// Setting text here raises no event; Unity's InputField fires onValueChanged from its text
		/// setter, and this class has no such event.
		/// </summary>
		public string text { get; set; } = "";
	}
}
