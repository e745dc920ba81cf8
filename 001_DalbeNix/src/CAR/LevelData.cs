using DalbeNix.HyperCasualKit;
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
            // Level setup is deferred through UIManager.WaitASecondFrame instead of running during
            // the creation call.
            StartCoroutine(UIManager.WaitASecondFrame(() => OnLevelCreatedDelayed(level))) ;
        }
    }
}
