/*
 * Saved list of guid and string value pairs, read with GetData and written with SetData.
 */
using DalbeNix.Core.Save;
using System.Collections.Generic;
using UnityEngine;

namespace DalbeNix.Core.DesignPatterns.Datastores
{
    public class StoreSave : SaveData<StoreSave>
    {
        [SerializeField] private List<Data> datas = new List<Data>();

        /// <summary>
        /// Returns null when no entry has this guid.
        /// </summary>
        public string GetData(string _guid) => datas.Find(x => x.Guid == _guid)?.Value;
        /// <summary>
        /// Adds a new entry for an unknown guid and otherwise overwrites the first entry with that
        /// guid, so repeated calls with one guid never add a second entry.
        /// </summary>
        public void SetData(string _guid, string _data)
        {
            if (null == datas.Find(x => x.Guid == _guid))
            {
                datas.Add(new Data(_guid, _data));

                return;
            }

            datas.Find(x => x.Guid == _guid).Value = _data;
        }

        [System.Serializable]
        public class Data
        {
            [SerializeField] private string guid;
            [SerializeField] private string value;

            public Data(string _guid, string _value)
            {
                guid = _guid;
                value = _value;
            }

            public string Guid => guid;
            public string Value { get => value; set => this.value = value; }
        }
    }
}
