namespace DalbeNix.LevelManager.Levels.Scenes
{
    /// <summary>
    /// Component on a scene root that is told when its level has been created.
    /// </summary>
    public interface IOnCreateComponent
    {
        T GetComponent<T>();
        void TryCreate();
        void TryDeserialize();
    }
}
