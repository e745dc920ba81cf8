using UnityEngine;

namespace CAR.Tools
{
    /// <summary>
    /// Shared assets; the paint materials are listed in CarData.EPaintType order.
    /// </summary>
    public class MiscData : ScriptableObject
    {
        [SerializeField] private Material[] _paintMaterials;

        public Material GetMaterialMainColorPaint(CarData.EPaintType paintType) => _paintMaterials[(int)paintType];
    }
}
