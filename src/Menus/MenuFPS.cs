/*
 * Shows a frames-per-second readout while the menu is visible. Showing starts the Counting
 * coroutine, which counts frames and, every _period seconds of real time, writes the average rate
 * to the text. Hiding clears _isCounting, so the loop ends the next time it resumes.
 */
using System.Collections;
using UnityEngine;
using TMPro;

namespace Menus
{
    public class MenuFps : DalbeNix.Menus.Menu
    {
        private static MenuFps m_instance;
        public static MenuFps Instance => m_instance;

        [SerializeField] private TMP_Text _fpsText;
        [SerializeField] private float _period = 0.5f;

        private int _frames = 0;
        private float _fps = 0;
        private bool _isCounting = false;
        private Coroutine _counter = null;
        
        private void Awake() => m_instance = this;

        protected override void OnShowStart() 
        {
            base.OnShowStart();
            // Stops any counter left over from an earlier show, so only one coroutine is ever
            // counting.
            if (_counter != null) StopCoroutine(_counter);
            _counter = StartCoroutine(nameof(Counting));
        }

        private IEnumerator Counting()
        {
            _isCounting = true;
            float lastPeriod = 0;
            while (_isCounting)
            {
                yield return null;
                _frames++;
                // The timer uses real time, so the reading ignores Time.timeScale.
                float time = Time.realtimeSinceStartup;
                if (time > lastPeriod + _period)
                {
                    // For example, 30 frames over 0.5 seconds gives a rate of 60.
                    _fps = _frames / (time - lastPeriod);
                    Refresh();
                    lastPeriod = time;
                    _frames = 0;
                }
            }
        }

        private void Refresh()
        {
            // Formats the rate with at most two decimals, so 59.876 becomes 59.88.
            if (_fpsText != null) _fpsText.text = _fps.ToString("#.##");
        }
        

        protected override void OnShowEnd() => base.OnShowEnd();
        protected override void OnHideStart()
        {
            base.OnHideStart();
            _isCounting = false;
        }

        protected override void OnHideEnd() => base.OnHideEnd();
    }
}
