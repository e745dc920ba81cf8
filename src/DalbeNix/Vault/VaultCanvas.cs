using UnityEngine;

namespace DalbeNix.Vault {
    /// <summary>
    /// The canvas that holds the vault's HUD panels.
    /// </summary>
    public class VaultCanvas : MonoBehaviour {
    }
}
