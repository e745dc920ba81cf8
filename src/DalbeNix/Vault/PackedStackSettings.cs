using UnityEngine;

namespace DalbeNix.Vault
{
    public class PackedStackSettings : StackSettings
    {

        public enum StackingModePriority { Surface, Height }
        [Header("Start")]
        [SerializeField] private Vector3 _offset;


        [SerializeField] private Vector3 _itemBoundSize;


        [SerializeField] private Vector3Int _max;
        [SerializeField] private StackingModePriority _stackingPriority;
        private int _n;
        private int _a, _b, _c;
        private Vector3 _pos;

        private bool _isSurfaceStacking => _stackingPriority == StackingModePriority.Surface;
        /// <summary>
        /// Number of items per layer; index / _limitA gives the layer height _c.
        /// </summary>
        private int _limitA => _isSurfaceStacking ? (_max.x * _max.z) : ((_max.x * _max.y));
        private int _limitB => _isSurfaceStacking ? (_max.x * _max.z) : ((_max.z * _max.y));

        public override int Max() => (_max.x * _max.y * _max.z);

        public override Vector3 GetLocalPosition(int index)
        {
            _c = index / _limitA;
            // Example with _max.x 3: index 7 gives _a 2, _b 1, _c depending on the layer size.
            _a = Mathf.FloorToInt((index / (float)_max.x) % _max.z);
            _b = index % _max.x;
            _pos = new Vector3(_a * _itemBoundSize.x, _c * _itemBoundSize.y, _b * _itemBoundSize.z) + _offset;

            // In height mode odd rows shift by half an item along x.
            if (!_isSurfaceStacking && (_a % 2) != 0)
            {
                _pos.x = ((_a + .5f) * _itemBoundSize.x) + _offset.x;
                _pos.y = _c * _itemBoundSize.y + _offset.y;
            }

            return _pos;
        }
    }



}
