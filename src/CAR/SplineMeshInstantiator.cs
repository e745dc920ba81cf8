using FluffyUnderware.Curvy;
using UnityEngine;

namespace CAR
{
    /// <summary>
    /// A precomputed path of a station (to a stand, to the exit) that cars are moved along.
    /// </summary>
    public class SplineMeshInstantiator : MonoBehaviour
    {
        [SerializeField] private CurvySpline _spline;

        public CurvySpline Spline => _spline;
    }
}
