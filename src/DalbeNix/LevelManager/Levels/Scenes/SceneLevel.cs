/*
 * A Level tied to a scene, with create, deserialize, destroy and serialize hooks that do nothing
 * until overridden.
 */
namespace DalbeNix.LevelManager.Levels.Scenes
{
    public abstract class SceneLevel : Level, IOnCreateComponent, IOnDestroyComponent
    {
        public virtual void TryCreate() { }
        public virtual void TryDeserialize() { }
        public virtual void TryDestroy() { }
        public virtual void TrySerialize() { }
    }
}
