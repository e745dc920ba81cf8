/*
 * Character states; Exiting is the only one defined.
 */
namespace CAR
{
    public enum ECharacterState
    {
        Exiting
    }
}
