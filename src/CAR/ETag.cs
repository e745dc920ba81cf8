/*
 * Tags known to the game as enum values; only TagFoam.
 */
namespace CAR
{
    public enum ETag
    {
        TagFoam
    }
}
