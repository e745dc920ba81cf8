/*
 * ScriptableObject asset that holds the list of per-product purchase records and saves or loads it
 * through the SaveData base, whose lifecycle hooks are left empty here. The InEditor methods call
 * the base Save, Load and DeleteFile, passing true to the first two.
 */
using System.Collections.Generic;
using System.Linq;
using DalbeNix.Core.Save;
using UnityEngine;
using Sirenix.OdinInspector;

namespace DalbeNix.MayoManager.IAP
{
    [CreateAssetMenu(fileName = "IAP", menuName = "Studio/IAP/IAPSave")]
    public class IAPSave : SaveData<IAPSave>
    {
        [SerializeField, Header("Save Config")] protected FileConfiguration saveConfig;
        [SerializeField] private List<IAPItemSave> items;

        public List<IAPItemSave> Items => items;

        public void SaveInEditor()
        {
            Save(true);
        }

        public void LoadInEditor()
        {
            Load(true);
        }

        public void DeleteFileInEditor()
        {
            DeleteFile();
        }

        protected override void OnBeforeLoad()
        {
            
        }

        protected override void OnBeforeSave()
        {
        }

        protected override void OnAfterSave()
        {
        }

        protected override void OnAfterLoad()
        {
        }

        public IAPItemSave GetItem(PurchasingObjects purchasingObjects)
        {
            // Returns the first record whose PurchasingObj matches, or null when none does, so
            // callers must handle a product that is not in the list.
            var itemSave = items.FirstOrDefault(x=> x.PurchasingObj == purchasingObjects);
            return itemSave;
        }

        protected override void ResetData()
        {

        }
    }
}
