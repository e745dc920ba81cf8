using DalbeNix.Vault;
using UnityEngine;

namespace CAR
{
    /// <summary>
    /// The wider pickup trigger of the magnet bonus, on while the bonus lasts: it pulls the pickups
    /// it touches towards the character, who collects them.
    /// </summary>
    public class MagnetCollecter : MonoBehaviour
    {
        [SerializeField] private float _pullSpeed = 10f;

        public void Activate() => gameObject.SetActive(true);

        public void Deactivate() => gameObject.SetActive(false);

        private void OnTriggerStay(Collider other)
        {
            if (other.TryGetComponent(out Collectible collectible))
                collectible.transform.position = Vector3.MoveTowards(collectible.transform.position, transform.position, _pullSpeed * Time.deltaTime);
        }
    }
}
