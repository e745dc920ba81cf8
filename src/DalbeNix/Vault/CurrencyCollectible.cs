namespace DalbeNix.Vault {
    /// <summary>
    /// A pickup worth an amount of one currency.
    /// </summary>
    public class CurrencyCollectible : Collectible {
        public Currency.Item item;

        public Currency currency { get => item.currency; set => item.currency = value; }
        public int amount { get => item.amount; set => item.amount = value; }
    }
}
