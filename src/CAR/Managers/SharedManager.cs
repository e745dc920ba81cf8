using System;
using DalbeNix.Core.DesignPatterns;
using UnityEngine;

namespace CAR.Managers
{
    /// <summary>
    /// Relays the screen drags and repair events to the character state using them.
    /// </summary>
    public class SharedManager : Singleton<SharedManager>
    {
        public Action<Vector3> DragPaint;
        public Action<Vector3> DragWash;
        public Action OnPartFixed;
    }
}
