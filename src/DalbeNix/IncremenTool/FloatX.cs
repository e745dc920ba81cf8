namespace DalbeNix.IncremenTool {
    public static class FloatX {
        /// <summary>
        /// An amount in the vault's number format, with its K/M suffixes.
        /// </summary>
        public static string ToStringWithFormat(this float value) => Vault.Vault.FormatCurrencyAmount(value);
    }
}
