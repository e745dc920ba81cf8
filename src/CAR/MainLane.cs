namespace CAR
{
    /// <summary>
    /// The station's main lane, opened first; side lanes depend on it.
    /// </summary>
    public class MainLane : Lane
    {
    }
}
