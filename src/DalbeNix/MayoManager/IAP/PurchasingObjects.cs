namespace DalbeNix.MayoManager.IAP
{
    /// <summary>
    /// The products sold in the store; each name is the product's ID.
    /// </summary>
    public enum PurchasingObjects
    {
        RemoveAds,
        NoAds
    }
}
