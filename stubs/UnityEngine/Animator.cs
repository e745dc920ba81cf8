// Stand-in for Unity's Animator: keeps its controller and the parameter values set on it (a new
// controller starts with none); animates nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();
        private RuntimeAnimatorController controller;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set { controller = value; values.Clear(); }
        }

        public AnimatorControllerParameter[] parameters =>
            values.Keys.Select(id => new AnimatorControllerParameter { name = names[id] }).ToArray();

        /// <summary>FNV-1a of the name: the same on every run.</summary>
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name) hash = (hash ^ c) * 16777619;
            names[(int)hash] = name;
            return (int)hash;
        }

        public void SetBool(int id, bool value) => values[id] = value;

        public void SetFloat(int id, float value) => values[id] = value;

        public void SetInteger(int id, int value) => values[id] = value;

        public void SetTrigger(int id) => values[id] = true;

        public void Play(string stateName) { }
    }

    public partial class AnimatorControllerParameter
    {
        public string name;
    }
}
