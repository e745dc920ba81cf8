using DalbeNix.Menus;
using DalbeNix.Vault;
using Menus;
using UnityEngine;

namespace CAR
{
    /// <summary>
    /// A rewarded bonus on the ground: the player walking onto it gets its offer (speed, magnet or
    /// money), walking off closes it. A watched ad grants what the offer names, opens the bonus's
    /// timer, and the bonus is gone.
    /// </summary>
    public class RvBonus : MonoBehaviour
    {
        [SerializeField] private RVMenu _offer;
        [SerializeField] private Currency _currency;
        [SerializeField] private int _amount;

        private PlayerController _player;
        private RVMenu _shownOffer;

        private void OnTriggerEnter(Collider other)
        {
            if (_shownOffer != null || !other.TryGetComponent(out _player)) return;

            _shownOffer = (RVMenu)(MenuManager.Instance.GetMenu(_offer.Name) ?? MenuManager.Instance.LoadMenu(_offer.Name));
            (_shownOffer as MoneyRVBonusMenu)?.SetAmount(_amount);
            _shownOffer.RewardedVideoSuccessEvent += OnRewardedVideoSuccess;
            _shownOffer.Show();
        }

        private void OnTriggerExit(Collider other)
        {
            if (_shownOffer == null || other.gameObject != _player.gameObject) return;

            CloseOffer();
        }

        private void CloseOffer()
        {
            _shownOffer.RewardedVideoSuccessEvent -= OnRewardedVideoSuccess;
            _shownOffer.Hide();
            _shownOffer = null;
        }

        /// <summary>
        /// The one listener of the offers: the menu that sent it tells which bonus was watched.
        /// </summary>
        private void OnRewardedVideoSuccess(RVMenu offer)
        {
            CloseOffer();
            if (offer is SpeedRVBonusMenu)
            {
                _player.BonusSpeed();
                Menu<SpeedBonusTimerMenu>().TimerDuration = _player.SpeedBonusDuration;
                MenuManager.Instance.Show<SpeedBonusTimerMenu>();
            }
            else if (offer is MagnetRVBonusMenu)
            {
                _player.BonusMagnet();
                Menu<MagnetBonusTimerMenu>().TimerDuration = _player.MagnetBonusDuration;
                MenuManager.Instance.Show<MagnetBonusTimerMenu>();
            }
            else
            {
                _player.Account().Gain(_currency, _amount, transform.position);
            }

            Destroy(gameObject);
        }

        private static T Menu<T>() where T : Menu
            => MenuManager.Instance.GetMenu<T>() ?? MenuManager.Instance.CreateManagedMenu<T>();
    }
}
