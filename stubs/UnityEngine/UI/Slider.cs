// Stand-in for Unity UI's Slider: keeps its value between its bounds; draws nothing.
namespace UnityEngine.UI
{
    public partial class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1f;
        public float value { get; set; }

        public float normalizedValue
        {
            get => Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value);
            set => this.value = Mathf.Lerp(minValue, maxValue, value);
        }
    }
}
