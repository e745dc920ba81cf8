/*
 * Links two drawers to two accounts and the stack to the first account at Start. It also exposes
 * Orion commands that add one currency to the first account, take it away, or move its whole
 * balance to the second account.
 */
using UnityEngine;
using UnityEngine.UI;
using Command = DalbeNix.Orion.Orion.Command;

namespace DalbeNix.Vault {
    public class VaultDemo : MonoBehaviour {
        public Vault.Account account1;
        public Vault.Account account2;
        public VaultCanvas canvas;
        public VaultDrawer drawer1;
        public VaultDrawer drawer2;
        public VaultStack stack;
        public Currency currency;

        public void Start() {
            drawer1.Link(account1);
            drawer2.Link(account2);
            stack.Link(account1);
        }

        [Command]
        public void Gain(float _amount = 1f) {
            account1.Push(currency, _amount);
        }

        [Command]
        public void Spend(float _amount = 1f) {
            account1.Pull(currency, _amount);
        }
        
        [Command]
        public void Store() {
            // The balance is read when the command runs, so all of it moves.
            account1.Push(account2, currency, account1.Get(currency));
        }
    }
}
