/*
 * A ScriptableObject holding what a car needs from the stations: wash flags, fuel type and fuel
 * flags, requested paint colour, requested repair parts as a flag set, the car model, and car-wide
 * broken and burned flags. Most values are read-only from outside, but BrokenPart and BurnedPart
 * can be set. Init copies all of these fields from another CarData, so an instance can take on a
 * template asset's values. The ContainsXxx helpers test repair bits against the flags.
 */
using UnityEngine;

namespace CAR
{
    // Data class that manages car's necessary data for any process and events
    [CreateAssetMenu]
    public class CarData : ScriptableObject
    {
        [SerializeField] private bool _isDirty;
        [SerializeField] private bool _isSoap;
        [SerializeField] private EFuelType _fuelType;
        [SerializeField] private bool _isFuel;
        [SerializeField] private bool _isWrongFuel;
        [SerializeField] private EPaintType _paintingRequested;
        [SerializeField] private bool _isWrongPainting;

        [System.Serializable]
        public enum EFuelType
        {
            None,
            Red,
            Yellow,
            Green
        }

        [System.Serializable]
        public enum EPaintType
        {
            None,
            Blue,
            Red,
            Yellow,
            Green
        }

        /// <summary>
        /// Each member is a distinct bit, from 1 up to 32768, so requests combine with |; for
        /// example, Door | Hood gives 1 + 4 = 5.
        /// </summary>
        [System.Serializable, System.Flags]
        public enum ERepairType
        {
            Door = 1 << 0,
            Trunk = 1 << 1,
            Hood = 1 << 2,
            EmptyTank = 1 << 3,
            BrokenPaint = 1 << 4,
            BrokenPart = 1 << 5,
            BurnedPart = 1 << 6,
            BAD = 1 << 7,
            Front = 1 << 8,
            DeepFront = 1 << 9,
            SideFront = 1 << 10,
            SideBack = 1 << 11,
            Back = 1 << 12,
            Side = 1 << 13,
            SideLeft = 1 << 14,
            SideRight = 1 << 15
        }

        /// <summary>
        /// Holds any combination of ERepairType bits, and zero means no part is requested.
        /// </summary>
        [SerializeField] private ERepairType _repairRequested;
        [SerializeField] private bool _isRepair;
        [SerializeField] private Car.CarModel _model;
        [SerializeField] private bool _brokenPart;
        [SerializeField] private bool _burnedPart;

        public bool IsDirty => _isDirty;
        public bool IsSoap => _isSoap;

        public EFuelType FuelType => _fuelType;
        public bool IsFuel => _isFuel;
        public bool IsWrongFuel => _isWrongFuel;

        public EPaintType PaintingRequested => _paintingRequested;
        public bool IsWrongPainting => _isWrongPainting;

        public ERepairType RepairType => _repairRequested;
        public bool IsRepair => _isRepair;
        public Car.CarModel Model => _model;

        /// <summary>
        /// Reads the same field as IsFuel, so EmptyTank and IsFuel always report the same value.
        /// </summary>
        public bool EmptyTank => _isFuel;
        /// <summary>
        /// True for any requested colour; only EPaintType.None counts as no paint job.
        /// </summary>
        public bool BrokenPaint => _paintingRequested != EPaintType.None;
        public bool BrokenPart { get => _brokenPart; set => _brokenPart = value; }
        public bool BurnedPart { get => _burnedPart; set => _burnedPart = value; }

        /// <summary>
        /// True when any bit of repairType is requested: with Door requested, passing Door | Trunk
        /// returns true, and passing 0 always returns false.
        /// </summary>
        public bool ContainsCarPart(ERepairType repairType) => (_repairRequested & repairType) != 0;
        /// <summary>
        /// The broken flag is one value for the whole car, so when it is set this is true for every
        /// requested part.
        /// </summary>
        public bool ContainsBrokenCarPart(ERepairType repairType) => _brokenPart && ContainsCarPart(repairType);
        public bool ContainsBurnedCarPart(ERepairType repairType) => _burnedPart && ContainsCarPart(repairType);

        /// <summary>
        /// Copies every need of the given asset.
        /// </summary>
        public void Init(CarData carDataRef)
        {
            // Overwrites all fields, including values set earlier through BrokenPart and
            // BurnedPart.
            _isDirty = carDataRef._isDirty;
            _isSoap = carDataRef._isSoap;
            _fuelType = carDataRef._fuelType;
            _isFuel = carDataRef._isFuel;
            _isWrongFuel = carDataRef._isWrongFuel;
            _paintingRequested = carDataRef._paintingRequested;
            _isWrongPainting = carDataRef._isWrongPainting;
            _repairRequested = carDataRef._repairRequested;
            _isRepair = carDataRef._isRepair;
            _model = carDataRef._model;
            _brokenPart = carDataRef._brokenPart;
            _burnedPart = carDataRef._burnedPart;
        }
    }
}
