using UnityEngine;

namespace DalbeNix.Core
{
    /// <summary>
    /// Sets the order in which the class's scripts run, as DefaultExecutionOrder does.
    /// </summary>
    public class ScriptExecutionOrderAttribute : DefaultExecutionOrder
    {
        public ScriptExecutionOrderAttribute(int order) : base(order)
        {
        }
    }
}
