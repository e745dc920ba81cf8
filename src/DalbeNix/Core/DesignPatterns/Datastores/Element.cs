using UnityEngine;

namespace DalbeNix.Core.DesignPatterns.Datastores
{
    /// <summary>
    /// An entry of a Store: an asset with a Guid given when it is created, and its name.
    /// </summary>
    public abstract class Element : ScriptableObject
    {
        [SerializeField] private string guid = System.Guid.NewGuid().ToString();

        public string Guid => guid;
        public string Name => name;
    }

    /// <summary>
    /// An element whose state a StoreSaveable keeps in a StoreSave.
    /// </summary>
    public abstract class ElementSaveable : Element
    {
    }

    /// <summary>
    /// Base of the stores, whatever their element type.
    /// </summary>
    public abstract class Store : ScriptableObject
    {
    }
}
