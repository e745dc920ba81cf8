/*
 * Shows an integer as its decimal text in a TextMeshPro label.
 */
using TMPro;
using UnityEngine;

namespace DalbeNix.UnlockZone
{
    public class CounterRender : MonoBehaviour
    {
        [SerializeField] private TMP_Text _text;

        public void Render(int value)
        {
            _text.text = value.ToString();
        }
    }
}
