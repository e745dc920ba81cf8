/*
 * A class-only attribute that carries one name string, set in the constructor and read through
 * Name.
 */
namespace UnityEngine.UI.ProceduralImage
{
    using System;

    [AttributeUsage(AttributeTargets.Class)]
    public class ModifierID : Attribute
    {
        private string name;
        public string Name => name;

        public ModifierID(string name)
        {
            this.name = name;
        }
    }
}
