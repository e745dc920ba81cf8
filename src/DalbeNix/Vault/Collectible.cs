using UnityEngine;
using UnityEngine.Events;

namespace DalbeNix.Vault {
    /// <summary>
    /// A pickup: the first active collecter that touches its trigger collects it once, is told
    /// through OnCollect, then the onCollected listeners run.
    /// </summary>
    public class Collectible : MonoBehaviour {
        public UnityEvent<ICollecter, Collectible> onCollected = new UnityEvent<ICollecter, Collectible>();

        public Collider Colider => GetComponent<Collider>();

        private void OnTriggerEnter(Collider other) {
            var collecter = other.GetComponent<ICollecter>();
            if (collecter == null || !collecter.Active()) return;

            Colider.enabled = false;
            collecter.OnCollect(this);
            onCollected.Invoke(collecter, this);
        }
    }
}
