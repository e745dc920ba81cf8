using System.Collections.Generic;
using DalbeNix.Core.DesignPatterns;
using TMPro;
using UnityEngine;

namespace DalbeNix.UnlockZone
{
    /// <summary>
    /// On-screen debug lines; a line is replaced by the next one written at its index.
    /// </summary>
    public class DebugDisplayText : SingletonAutoInitialize<DebugDisplayText>
    {
        [SerializeField] private TMP_Text _text;

        private readonly List<string> _lines = new List<string>();

        public void SetLine(string line, int index)
        {
            while (_lines.Count <= index)
                _lines.Add("");
            _lines[index] = line;
            if (_text)
                _text.text = string.Join("\n", _lines);
        }
    }
}
