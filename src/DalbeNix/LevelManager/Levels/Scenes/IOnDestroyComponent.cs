namespace DalbeNix.LevelManager.Levels.Scenes
{
    /// <summary>
    /// Component on a scene root that is told before its level is unloaded.
    /// </summary>
    public interface IOnDestroyComponent
    {
        void TryDestroy();
        void TrySerialize();
    }
}
