/*
 * Scatters up to _max stack slots at random inside a square or circle zone around _offset, and
 * computes them once so each index keeps the same position and rotation afterwards. Awake reseeds
 * the generator from UnityEngine.Random, so layouts differ between runs, then fills both arrays.
 * The getters only read those arrays, so they need Awake to have run and an index below _max. Each
 * slot comes from rejection sampling against the zone center and the earlier slots, with a bounded
 * number of tries.
 */
using Unity.Mathematics;
using UnityEngine;
using Random = Unity.Mathematics.Random;

namespace DalbeNix.Vault
{
    public class MessyStackSettings : StackSettings
    {
        public enum StackingZoneType { Square, Circle }
        [Header("Zone")][SerializeField] private StackingZoneType _stackingZone;
        [SerializeField] private Vector3 _offset;
        [SerializeField] private float _radius;
        [SerializeField] private Vector2 _squareBound;

        [SerializeField] private int _max;

        [SerializeField] private float _minDistance;
        [SerializeField] private bool _randomRotation;

        private Vector3[] _allPositions;
        private Quaternion[] _allRotations;

        private Random _rand = Random.CreateFromIndex(0);

        protected VaultStack _stack;
        private int _randomIndex;
        private const int MAX_ITERATION_DISTANCE = 5;

        protected override void Awake()
        {
            _stack = GetComponentInParent<VaultStack>();
            _randomIndex = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            // The int seed is cast to uint, so negative values wrap to large unsigned ones.
            _rand = Random.CreateFromIndex((uint)_randomIndex);

             PreprocessStackData();

        }

        protected virtual void PreprocessStackData()
        {
            _allPositions = new Vector3[_max];
            _allRotations = new Quaternion[_max];

            // Each candidate is checked against the slots already placed.
            for (int i = 0; i < _max; i++)
            {
                _allPositions[i] = GetRandomPosition(i);
                // A random rotation turns only around Y, from 0 to 360 degrees.
                _allRotations[i] = _randomRotation ? Quaternion.Euler(0, _rand.NextFloat(0, 360), 0) : Quaternion.identity;
            }
        }


        /// <summary>
        /// placed is the number of slots already written, so only _allPositions[0] to
        /// _allPositions[placed - 1] are compared.
        /// </summary>
        private Vector3 GetRandomPosition(int placed)
        {
            int iteration = 0;
            bool tooClose = true;
            Vector3 candidate = default;

            while (tooClose && iteration < MAX_ITERATION_DISTANCE)
            {
                iteration++;


                float distance=0;
                switch (_stackingZone)
                {
                    case StackingZoneType.Square:
                        // Square bounds are half-extents: _squareBound (2, 1) gives x in -2..2 and
                        // z in -1..1.
                        candidate = new Vector3(_rand.NextFloat(-_squareBound.x, _squareBound.x), 0, _rand.NextFloat(-_squareBound.y, _squareBound.y));
                        break;
                    case StackingZoneType.Circle:

                        // A random distance from the center in a random direction.
                        distance = _rand.NextFloat(0, 1 * _radius);
                        float angle = _rand.NextFloat(0, 2 * Mathf.PI);
                        candidate = new Vector3(Mathf.Cos(angle) * distance, 0, Mathf.Sin(angle) * distance);

                        break;
                    // Any other zone value leaves candidate at the previous try's point, or at
                    // zero on the first try.
                    default:
                        break;
                }




                candidate += _offset;


                // A candidate too close to the zone center is dropped and another one is tried.
                if (tooClose = Vector3.Distance(candidate, _offset) < _minDistance)
                {
                    continue;
                }

                for (int j = 0; j < placed; j++)
                {
                    // The assignment leaves tooClose true on the first conflict, so the while loop
                    // tries again. If no earlier slot conflicts, it ends false and the loop exits.
                    if (tooClose = Vector3.Distance(candidate, _allPositions[j]) < _minDistance)
                    {
                        break;
                    }
                }
            }

            // After MAX_ITERATION_DISTANCE (5) failed tries, the slot is drawn from the square
            // bounds, even for a circle zone, and is not checked against _minDistance.
            if (tooClose)
            {
                candidate = new Vector3(_rand.NextFloat(-_squareBound.x, _squareBound.x), 0, _rand.NextFloat(-_squareBound.y, _squareBound.y));
                candidate += _offset;
            }

            return candidate;
        }




        public override int Max() => _max;

        public override Vector3 GetLocalPosition(int index)
        {
            // An index outside 0.._max-1 throws IndexOutOfRangeException.
            return _allPositions[index];
        }

        public override Quaternion GetLocalRotation(int index)
        {
            return _allRotations[index];
        }


    }

}
