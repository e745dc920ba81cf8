// Stand-in for TextMeshPro's TMP_InputField: keeps its text and placeholder; the end of an edit is
// its onEndEdit event invoked (by the host, for the player's typing).
using System;
using UnityEngine.Events;

namespace TMPro
{
    public partial class TMP_InputField : UnityEngine.UI.Selectable
    {
        [Serializable]
        public partial class SubmitEvent : UnityEvent<string> { }

        public string text { get; set; } = "";
        public UnityEngine.UI.Graphic placeholder { get; set; }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
    }
}
