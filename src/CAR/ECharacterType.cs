/*
 * Character kinds; Player is the only kind defined here.
 */
namespace CAR
{
    public enum ECharacterType
    {
        Player
    }
}
