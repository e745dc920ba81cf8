/*
 * Holds the account list that the vault loads and writes back as JSON.
 */
using System.Collections.Generic;
using DalbeNix.Core.Save;


namespace DalbeNix.Vault
{
    public partial class Vault
    {
        public class VaultSaveData : SaveData<VaultSaveData>
        {
            public List<Account> accounts;
        }
    }
}
