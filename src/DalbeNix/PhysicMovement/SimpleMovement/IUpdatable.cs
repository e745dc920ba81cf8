namespace DalbeNix.PhysicMovement.SimpleMovement
{
    /// <summary>
    /// A character state the state manager updates each frame while it is current.
    /// </summary>
    public interface IUpdatable
    {
        void UpdateState(float dt);
    }
}
