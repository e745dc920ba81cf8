// Stand-in for Curvy's CurvyGenerator: the holder of generator modules; builds no mesh.
using UnityEngine;

namespace FluffyUnderware.Curvy.Generator
{
    public partial class CurvyGenerator : MonoBehaviour { }
}
