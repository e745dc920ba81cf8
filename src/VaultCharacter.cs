/*
 * Binds a scene object to a Vault account opened by its _id, and lets it earn currency or buy
 * _price through that account. Credits come from collected CurrencyCollectible items or from the
 * Gain command, each tagged with the object's world position; ICollecter queries answer from the
 * component's enabled state and the account balance.
 */
using System.Collections.Generic;
using DalbeNix.Vault;
using Sirenix.OdinInspector;
using UnityEngine;
using Command = DalbeNix.Orion.Orion.Command;

public class VaultCharacter : MonoBehaviour, ICollecter
{
    [SerializeField] private string _id;

    public Vault.Account _characterAccount;

    public Currency _currency;

    public Vault.SimplePrice _price;

    /// <summary>
    /// The account factions this character pays for (UnlockZone_OLD).
    /// </summary>
    public FactionList Factions;

    [System.Serializable]
    public class FactionList
    {
        public List<string> factions;

        public bool HasFaction(string _faction) => factions.Contains(_faction);
    }

    public Vault.Account account
    {
        get { return _characterAccount; }
    }

    void Start()
    {
        // Start replaces any serialized account with the one opened for _id, so Gain, Store and
        // ResourceCount should run after Start.
        _characterAccount = Vault.Open(_id);
    }

    void Update()
    {
    }

    [Command]
    public void Gain(float _amount = 1f)
    {
        _characterAccount.Gain(_currency, _amount, transform.position);
    }

    /// <summary>
    /// Buys _price with the character's account, when it holds enough.
    /// </summary>
    [Command]
    public void Store()
    {
        _characterAccount.TryBuyPrice(_price);
    }

    public void GainCurrency(Currency currency, int amount)
    {
        _characterAccount.Gain(currency, amount, transform.position);
    }
    /// interface
    public bool Active()
    {
        return isActiveAndEnabled;
    }
    public void OnCollect(Collectible collectible)
    {
        // Any other kind of collectible is ignored.
        if (collectible is CurrencyCollectible currencyCollectible)
            GainCurrency(currencyCollectible.currency, currencyCollectible.amount);
    }
    public void OnSpend()
    {
    }
    public Vector3 Position()
    {
        return transform.position;
    }
    public Vault.Account Account()
    {
        return _characterAccount;
    }

    // It pays zones while it stands in them, and is never penalized.
    public bool IsNull => this == null;
    public GameObject Components => gameObject;
    /// <summary>
    /// All three flags mirror isActiveAndEnabled, so disabling the component stops interaction.
    /// </summary>
    public bool CanInteraction => Active();
    public bool IsInteracting => Active();
    public bool InteractWithZone => Active();
    /// <summary>
    /// The balance is truncated toward zero, so 2.7 reads as 2.
    /// </summary>
    public int ResourceCount => (int)_characterAccount.Get(_currency);
    Vault.Account ICollecter.Vault => _characterAccount;
    public void PenalizeCollecterPaymant()
    {
    }
    public void StopPenalize()
    {
    }
}
