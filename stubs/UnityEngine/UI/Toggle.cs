// Stand-in for UnityEngine.UI's Toggle and ToggleGroup: setting isOn fires onValueChanged when the value changes, and a
// toggle turned on turns the others of its group off.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		bool m_isOn;
		ToggleGroup m_group;
		ToggleEvent m_onValueChanged = new ToggleEvent();

		public ToggleEvent onValueChanged
		{
			get { return m_onValueChanged; }
			set { m_onValueChanged = value; }
		}

		public bool isOn
		{
			get { return m_isOn; }
			set
			{
				if (m_isOn == value)
				{
					return;
				}
				m_isOn = value;
				if (value && m_group != null)
				{
					foreach (Toggle other in m_group.toggles.ToArray())
					{
						if (other != this)
						{
							other.isOn = false;
						}
					}
				}
				m_onValueChanged.Invoke(value);
			}
		}

		public ToggleGroup group
		{
			get { return m_group; }
			set
			{
				if (m_group != null)
				{
					m_group.toggles.Remove(this);
				}
				m_group = value;
				if (value != null)
				{
					value.toggles.Add(this);
				}
			}
		}
	}

	public class ToggleGroup : Behaviour
	{
		internal readonly List<Toggle> toggles = new List<Toggle>();
	}
}
