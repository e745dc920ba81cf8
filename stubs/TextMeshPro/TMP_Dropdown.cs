// Stand-in for TextMeshPro's TMP_Dropdown: keeps its options and the selected index; a new index
// (clamped to the options) raises onValueChanged, as a pick from the list does.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public partial class TMP_Dropdown : UnityEngine.UI.Selectable
    {
        public partial class OptionData
        {
            public string text { get; set; }
            public OptionData(string text) { this.text = text; }
        }

        [Serializable]
        public partial class DropdownEvent : UnityEvent<int> { }

        int m_Value;

        public RectTransform template { get; set; }
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<string> options) => this.options.AddRange(options.ConvertAll(text => new OptionData(text)));

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }
    }
}
