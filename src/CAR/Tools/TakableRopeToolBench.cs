/*
 * Abstract TakableToolBench subclass adding inspector-set Rope and CurvyGenerator references plus
 * a rewind length threshold defaulting to 1.
 */
using UnityEngine;

namespace CAR.Tools
{
    public abstract class TakableRopeToolBench : TakableToolBench
    {
        [Space]
        [SerializeField] private Rope _rope;
        [SerializeField] private FluffyUnderware.Curvy.Generator.CurvyGenerator _curvyRope;
        [SerializeField] private float _minRopeLengthForRewind = 1f;
    }
}
