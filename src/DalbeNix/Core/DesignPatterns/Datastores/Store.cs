/*
 * Generic store with a serialized element list, searched by guid or name, and a virtual Initialize
 * hook for subclasses.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalbeNix.Core.DesignPatterns.Datastores
{
    public class Store<T> : Store where T : Element
    {
        #region Fields

        [SerializeField] protected List<T> elements;
        #endregion

        #region Public properties

        public List<T> Elements => elements;

        #endregion

        #region Public methods

        /// <summary>
        /// List.Find returns the first match, or default when none matches.
        /// </summary>
        public T GetElementByGuid(string _guid) => elements.Find(x => x.Guid == _guid);

        public T GetElementByName(string _name) => elements.Find(x => x.Name == _name);

        public virtual void Initialize()
        {
        }

        #endregion
    }
}
