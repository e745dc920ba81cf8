// Stand-in for the publisher SDK's player data: values kept in PlayerPrefs.
using UnityEngine;

namespace Ketchapp.Mayo.Dependencies
{
    public partial class PlayerManager
    {
        public bool GetBool(string key, bool defaultValue) => PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;

        public void SetBool(string key, bool value) => PlayerPrefs.SetInt(key, value ? 1 : 0);
    }
}
