using UnityEngine;

namespace CAR
{
    // Data class that manages car's necessary data for any process and events
    [CreateAssetMenu]
    public class CarData : ScriptableObject
    {
        /// <summary>
        /// The flags are private and exposed only through read-only properties, so other classes
        /// cannot change a car's needs at runtime.
        /// </summary>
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
            /// <summary>
            /// None comes first so a new asset defaults to a car that needs no fuel.
            /// </summary>
            None,
            Red,
            Yellow,
            Green
        }

        [System.Serializable]
        public enum EPaintType
        {
            /// <summary>
            /// None comes first so a new asset defaults to a car that needs no painting.
            /// </summary>
            None,
            Blue,
            Red,
            Yellow,
            Green
        }

        [System.Serializable, System.Flags]
        public enum ERepairType
        {
            /// <summary>
            /// Flag values are powers of two so one car can request several repairs at once, e.g.
            /// Door | Hood is 5. There is no zero member, so an empty request has no name.
            /// </summary>
            Door = 1 << 0,
            Trunk = 1 << 1,
            Hood = 1 << 2
        }

        [SerializeField] private ERepairType _repairRequested;
        [SerializeField] private bool _isRepair;

        public bool IsDirty => _isDirty;
        public bool IsSoap => _isSoap;

        public EFuelType FuelType => _fuelType;
        public bool IsFuel => _isFuel;
        public bool IsWrongFuel => _isWrongFuel;

        public EPaintType PaintingRequested => _paintingRequested;
        public bool IsWrongPainting => _isWrongPainting;

        public ERepairType RepairType => _repairRequested;
        public bool IsRepair => _isRepair;

        public void Init(CarData carDataRef)
        {
        }
    }
}
