using DalbeNix.Vault;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DalbeNix.UnlockZone
{
    /// <summary>
    /// One currency's amount with its icon; a bump scales it up and back.
    /// </summary>
    public class PriceRender : MonoBehaviour
    {
        [SerializeField] private TMP_Text _text;
        [SerializeField] private Image _icon;

        public void Render(Currency currency, int amount, bool bump)
        {
            _text.text = Vault.Vault.FormatCurrencyAmount(amount);
            if (_icon)
                _icon.sprite = currency.icon;
            if (bump)
                transform.DOScale(transform.localScale * 1.2f, 0.1f).SetLoops(2, LoopType.Yoyo);
        }
    }
}
