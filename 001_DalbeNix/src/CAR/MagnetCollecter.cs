using UnityEngine;

namespace CAR
{
    /// <summary>
    /// The wider pickup trigger of the magnet bonus, on while the bonus lasts.
    /// </summary>
    public class MagnetCollecter : MonoBehaviour
    {
        public void Activate() => gameObject.SetActive(true);

        public void Deactivate() => gameObject.SetActive(false);
    }
}
