/*
 * Store for saveable elements that holds a StoreSave reference and a serialized save name.
 * Initialize and Save are empty virtual hooks.
 */
using UnityEngine;

namespace DalbeNix.Core.DesignPatterns.Datastores
{
    public class StoreSaveable<T> : Store<T> where T : ElementSaveable
    {
        private StoreSave storeSave;
        [SerializeField] private string saveName;

        public override void Initialize()
        {
        }

        public virtual void Save()
        {
        }
    }
}
