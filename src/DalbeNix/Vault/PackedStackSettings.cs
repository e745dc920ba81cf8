/*
 * Lays stack slots on a grid of item-sized cells from _offset: rows step along x, layers along y
 * and columns along z. Surface priority fills an x*z layer before going up. Height priority uses
 * x*y as the layer size and shifts odd rows by half a cell. _row, _column, _layer and _pos are
 * scratch fields overwritten on every call.
 */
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
        private int _row, _column, _layer;
        private Vector3 _pos;

        private bool _isSurfaceStacking => _stackingPriority == StackingModePriority.Surface;
        /// <summary>
        /// Number of items per layer; index / _layerSize gives the layer, _layer.
        /// </summary>
        private int _layerSize => _isSurfaceStacking ? (_max.x * _max.z) : ((_max.x * _max.y));
        private int _limitB => _isSurfaceStacking ? (_max.x * _max.z) : ((_max.z * _max.y));

        public override int Max() => (_max.x * _max.y * _max.z);

        public override Vector3 GetLocalPosition(int index)
        {
            // With _max (3, 2, 4) and surface priority, the layer size is 12, so index 14 gives
            // layer 1, row 0 and column 2.
            _layer = index / _layerSize;
            // Example with _max.x 3: index 7 gives _row 2, _column 1, _layer depending on the layer size.
            _row = Mathf.FloorToInt((index / (float)_max.x) % _max.z);
            _column = index % _max.x;
            _pos = new Vector3(_row * _itemBoundSize.x, _layer * _itemBoundSize.y, _column * _itemBoundSize.z) + _offset;

            if (!_isSurfaceStacking && (_row % 2) != 0)
            {
                _pos.x = ((_row + .5f) * _itemBoundSize.x) + _offset.x;
                _pos.y = _layer * _itemBoundSize.y + _offset.y;
            }

            return _pos;
        }
    }



}
