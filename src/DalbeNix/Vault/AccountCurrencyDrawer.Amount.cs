namespace DalbeNix.Vault {
    public partial class AccountCurrencyDrawer
    {
        public Currency currency;
        public float amount;

        /// <summary>
        /// Shows the currency's icon and the current amount at once, without counting.
        /// </summary>
        public void UpdateDisplay(Currency _currency)
        {
            Img.sprite = _currency.icon;
            _value = amount;
            Txt.text = ((int)_value).ToString();
        }

        /// <summary>
        /// Counts the text from the amount shown to the new one, then bounces.
        /// </summary>
        public void Refresh(float amount)
        {
            StopRefresh();
            _refresher = StartCoroutine(Refreshing(amount));
        }
    }
}
