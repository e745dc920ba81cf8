using DalbeNix.Vault;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.AI;

public class VaultCharacter : MonoBehaviour, ICollecter
{
    [SerializeField] private string _id;

    public Vault.Account _characterAccount;

    public Currency _currency;

    public Vault.SimplePrice _price;

    public Vault.Account account
    {
        get { return null; }
    }

    void Start()
    {
    }

    void Update()
    {
    }

    [Command]
    public void Gain(float _amount = 1f)
    {
    }

    [Command]
    public void Store()
    {
    }

    public void GainCurrency(Currency currency, int amount)
    {
    }
    /// interface
    public bool Active()
    {
        // Always false as written, so callers that check Active treat this character as inactive.
        bool l_e_result = default(bool);
        return l_e_result;
    }
    public void OnCollect(Collectible collectible)
    {
    }
    public void OnSpend()
    {
    }
    public Vector3 Position()
    {
        // Returns Vector3.zero, the world origin, whatever the transform.
        return default;
    }
    public Vault.Account Account()
    {
        // Returns null, as the account property does, so callers must handle a missing account.
        return default;
    }
}
