namespace DalbeNix.LevelManager.Levels.Scenes
{
    /// <summary>
    /// Marker base for the component that must sit on a scene root so SceneLevelData can find the
    /// level.
    /// </summary>
    public abstract class SceneLevel : Level
    {
    }
}
