/*
 * Demo screen that keeps a money total in PlayerPrefs, lets stat buttons spend it, and animates
 * the on-screen counter toward each new total. Every Money assignment saves the value and then
 * raises OnMoneyUpdated, which tweens the counter and refreshes the buttons.
 */
using System;
using DG.Tweening;
using DalbeNix.IncremenTool;
using UnityEngine;

namespace DalbeNix.IncremenTool.Demo {
    public class IncremenToolDemo : MonoBehaviour {
        private event Action<int> OnMoneyUpdated;

        public int Money {
            // Reads 0 when the key has never been set.
            get { return PlayerPrefs.GetInt(nameof(Money)); }
            set {
                PlayerPrefs.SetInt(nameof(Money), value);

                OnMoneyUpdated?.Invoke(value);
            }
        }

        public TMPro.TextMeshProUGUI moneyCounterText;

        public IncrementalStatButton[] buttons;

        private void Awake() {
            foreach (IncrementalStatButton incrementalStatButton in buttons) {
                incrementalStatButton.OnUpgrade += SpendMoney;
            }

            OnMoneyUpdated += TweenMoneyCounter;

            OnMoneyUpdated += RefreshButtons;

            // This must be set before any update, because the tween parses this text as its start
            // value.
            moneyCounterText.text = Money.ToString();
        }

        private int          shownMoney;
        private Tweener moneyTweener;

        private void RefreshButtons(int money) {
            foreach (IncrementalStatButton incrementalStatButton in buttons) {
                incrementalStatButton.Refresh(money);
            }
        }

        private void SpendMoney(float spentMoney) {
            // Fractional costs round up, so a cost of 12.3 deducts 13.
            Money -= Mathf.CeilToInt(spentMoney);
        }

        private void TweenMoneyCounter(int money) {
            if (moneyTweener != null) {
                moneyTweener.Kill();
            }

            // Killing the old tween and starting from the displayed text lets a new total continue
            // from the value shown mid-animation. The buttons follow the shown amount over 0.2
            // seconds.
            moneyTweener = DOTween.To(value => {
                this.shownMoney = (int) value;

                moneyCounterText.text = shownMoney.ToString();

                RefreshButtons(shownMoney);
            }, int.Parse(moneyCounterText.text), money, 0.2f);
        }
    }
}
