using System;

namespace DalbeNix.Vault {
    /// <summary>
    /// A player's account: pickups collected from its stacks are also credited to its profile.
    /// </summary>
    [Serializable]
    public class PlayerAccount : Vault.Account {
        public Vault.Account Profile;

        public PlayerAccount(string _id) : base(_id) { }
    }
}
