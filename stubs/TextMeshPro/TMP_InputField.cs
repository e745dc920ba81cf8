// Stand-in for TextMeshPro's TMP_InputField: keeps its text; no keyboard here.
using UnityEngine;

namespace TMPro
{
    public partial class TMP_InputField : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
