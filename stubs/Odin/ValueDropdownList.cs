// Stand-in for Odin Inspector's ValueDropdownList: the named values an inspector dropdown offers.
using System.Collections.Generic;

namespace Sirenix.OdinInspector
{
    public partial class ValueDropdownList<T> : List<ValueDropdownItem<T>>
    {
        public void Add(string text, T value)
        {
            Add(new ValueDropdownItem<T>(text, value));
        }
    }

    public partial struct ValueDropdownItem<T>
    {
        public string Text;
        public T Value;

        public ValueDropdownItem(string text, T value)
        {
            Text = text;
            Value = value;
        }
    }
}
