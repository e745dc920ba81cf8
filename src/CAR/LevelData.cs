using DalbeNix.Menus;
using UnityEngine;
using DalbeNix.LevelManager.Levels;
using DalbeNix.LevelManager.Levels.Scenes;


namespace CAR
{
    [CreateAssetMenu(fileName = "NewLevelData", menuName = "Ketchapp/CreateLevelData")]
    public class LevelData : SceneLevelData
    {
        protected override void OnLevelCreated(Level level)
        {
            Debug.LogError("Herre");
            // Level setup is deferred through MenuManager.WaitASecondFrame instead of running during
            // the creation call.
            StartCoroutine(MenuManager.WaitASecondFrame(() => OnLevelCreatedDelayed(level))) ;
        }
    }
}
