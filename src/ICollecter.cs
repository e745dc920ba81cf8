using UnityEngine;

/// <summary>
/// A character that collects pickups into its account and pays unlock zones from it.
/// </summary>
public interface ICollecter
{
    bool Active();
    void OnCollect(DalbeNix.Vault.Collectible collectible);
    void OnSpend();
    Vector3 Position();
    DalbeNix.Vault.Vault.Account Account();

    // What the unlock zones read while it stands in them.
    bool IsNull { get; }
    GameObject Components { get; }
    bool CanInteraction { get; }
    bool IsInteracting { get; }
    bool InteractWithZone { get; }
    int ResourceCount { get; }
    DalbeNix.Vault.Vault.Account Vault { get; }
    void PenalizeCollecterPaymant();
    void StopPenalize();
}
