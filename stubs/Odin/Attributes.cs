// Stand-in for Odin Inspector's attributes (Sirenix.OdinInspector): inspector layout only, so they hold their arguments and do nothing.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class BoxGroupAttribute : Attribute
    {
        public string GroupID;

        public BoxGroupAttribute(string group)
        {
            GroupID = group;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public partial class PropertyRangeAttribute : Attribute
    {
        public double Min;
        public double Max;

        public PropertyRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }
}
