/*
 * Driving modes: none, or heading to the completion point.
 */
namespace CAR
{
    public enum EDrivingMode
    {
        None,
        GoToCompletionPoint
    }
}
