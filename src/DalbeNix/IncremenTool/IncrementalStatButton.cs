/*
 * Drives one upgrade button for an IncrementalStat. It shows the next level and cost, and it
 * toggles two sets of objects depending on whether the upgrade is affordable. On click it raises
 * OnUpgrade, raises the stat's level and plays particle effects. A click checks affordability
 * against Game.Instance.Money, while Refresh uses whatever amount its caller passes, such as the
 * value the demo is animating.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DalbeNix.IncremenTool {
    [RequireComponent(typeof(Button))]
    public class IncrementalStatButton : MonoBehaviour {
        public IncrementalStat stat;

        public TextMeshProUGUI levelIndexText;
        public TextMeshProUGUI costText;

        public GameObject[] activeWhenEnabled;
        public GameObject[] activeWhenDisabled;

        public ParticleSystem[] upgradeEffectsToInstantiate;
        public ParticleSystem[] upgradeEffectsToPlay;

        /// <summary>
        /// Looked up once and then cached. It may find a Button on a child rather than on this
        /// object.
        /// </summary>
        private Button Button {
            get { return button ?? (button = GetComponentInChildren<Button>()); }
        }

        private Button button;
        private float money;
        private bool? isEnabled;

        public event UpgradeHandler OnUpgrade;
        public delegate void UpgradeHandler(float spentMoney);

        private void Awake() {
            Refresh(Game.Instance.Money);
            Button.onClick.AddListener(OnClick);
        }

        private void OnClick() {
            if (stat != null) {
                var cost = stat.GetRelativeCost();

                // Tap feedback plays even when the stat is maxed or unaffordable and Upgrade does
                // nothing.
                Feedback.TapImpact();

                Upgrade(cost);
            }
        }

        private void Upgrade(float cost) {
            if (!stat.IsMaxLevel && cost <= Game.Instance.Money) {
                // Raised before the level goes up, so subscribers receive the cost of the level
                // being bought.
                OnUpgrade?.Invoke(cost);
                stat.CurrentLevel++;

                foreach (ParticleSystem particleSystem in upgradeEffectsToInstantiate) {
                    var copy = Instantiate(particleSystem.gameObject, transform);
                    var ps   = copy.GetComponent<ParticleSystem>();
                    var main = ps.main;
                    // Each copy destroys its own GameObject once its particle system stops.
                    main.stopAction = ParticleSystemStopAction.Destroy;
                }

                foreach (ParticleSystem particleSystem in upgradeEffectsToPlay) {
                    // Activated first because a particle system on an inactive object does not
                    // play.
                    particleSystem.gameObject.SetActive(true);
                    particleSystem.Play();
                }
            }
        }

        public void Refresh(float money) {
            this.money = money;

            if (stat != null) {
                costText.text = stat.IsMaxLevel
                    ? Language.Translate("MayoStatMaxLevel")
                    : stat.GetRelativeCost().ToStringWithFormat();

                // For example, CurrentLevel 3 shows 5, or 4 once the stat is at its max level.
                levelIndexText.text = stat.IsMaxLevel ? (stat.CurrentLevel + 1).ToString() : (stat.CurrentLevel + 2).ToString();

                // Enabled means affordable and not maxed, so a cost of 50 with money at 49 is
                // disabled.
                if (stat.GetRelativeCost() <= money && stat.IsMaxLevel == false) {
                    // isEnabled starts null, so the first Refresh always applies a state. Later
                    // calls change the objects only when the state flips.
                    if (isEnabled != true) {
                        isEnabled = true;

                        foreach (GameObject gameObject in activeWhenDisabled) {
                            gameObject.SetActive(false);
                        }

                        foreach (GameObject gameObject in activeWhenEnabled) {
                            gameObject.SetActive(true);
                        }
                    }
                }
                else {
                    if (isEnabled != false) {
                        isEnabled = false;

                        foreach (GameObject gameObject in activeWhenEnabled) {
                            gameObject.SetActive(false);
                        }

                        foreach (GameObject gameObject in activeWhenDisabled) {
                            gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
    }
}
