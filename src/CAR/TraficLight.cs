/*
 * Shows a green or red state on one mesh. The active light's material gets its original color and
 * the other light gets its inactive color, and a particle effect can play for the new state.
 */
using UnityEngine;

namespace CAR
{
    public class TraficLight : MonoBehaviour
    {
        [SerializeField]
        private MeshRenderer _mesh;

        [SerializeField]
        private Color _inactifGreenLight;

        [SerializeField]
        private Color _inactifRedLight;

        [SerializeField]
        private ParticleSystem _greenFX;

        [SerializeField]
        private ParticleSystem _redFX;

        private Material _greenLight;

        private Material _redLight;

        private Color _defaultGreenColor;

        private Color _defaultRedColor;

        /// <summary>
        /// SetLight initializes on demand, so it also works when called before Awake.
        /// </summary>
        private bool _initialized;

        public void SetLight(bool isGreen, bool withFX = true)
        {
            if (_initialized == false)
            {
                Init();
            }

            _greenLight.color = isGreen == true ? _defaultGreenColor : _inactifGreenLight;
            _redLight.color   = isGreen == false ? _defaultRedColor : _inactifRedLight;

            if (withFX == false)
            {
                return;
            }

            // With FX on, only the effect for the state just set plays, and a missing particle
            // system is skipped.
            if (isGreen == true && _greenFX != null)
            {
                _greenFX.Play();
            }
            else if (!isGreen == true && _redFX != null)
            {
                _redFX.Play();
            }
        }

        private void Init()
        {
            // Slot 2 is the green light and slot 1 the red one. Their starting colors are kept as
            // the active colors.
            _greenLight      = _mesh.materials[2];
            _redLight        = _mesh.materials[1];
            _defaultGreenColor = _greenLight.color;
            _defaultRedColor   = _redLight.color;
            _initialized     = true;
        }

        private void Awake()
        {
            Init();
        }
    }
}
