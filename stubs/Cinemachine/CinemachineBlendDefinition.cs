// Stand-in for Cinemachine's blend definition: the blend styles (the brain here always cuts).
namespace Cinemachine
{
    public partial struct CinemachineBlendDefinition
    {
        public enum Style { Cut, EaseInOut, Custom }
    }
}
