/*
 * Boots the game from the boot scene built by Scenes.BuildBoot and drives it with the simulated
 * clock. Start counts LevelLoadedEvent calls, checks that no level is current 1.4 s in, and runs
 * to 3 s. The tests then check the loaded level, the fade, the music and a reset from the Orion
 * overlay.
 */
using System.Linq;
using CAR;
using DalbeNix.HyperCasualKit;
using DalbeNix.LevelManager;
using DalbeNix.LevelManager.Levels;
using DalbeNix.Orion;
using DalbeNix.Vault;
using UnityEngine;
using Xunit;

public class StartTests
{
    // The game as the example starts it: the boot scene, its level built when it loads.
    static int Start()
    {
        EngineLoop.Reset();
        Scenes.BuildBoot();
        int loads = 0;
        LevelManager.Instance.LevelLoadedEvent.AddListener(() => loads++);
        EngineLoop.Run(1.4f);
        Assert.Null(LevelManager.Instance.CurrentLevel);
        EngineLoop.Run(1.6f);
        return loads;
    }

    /// <summary>
    /// Counts sources playing a clip named "Ambiance"; a count of two would mean the music was
    /// started twice.
    /// </summary>
    static int MusicPlaying() => Object.FindObjectsOfType<AudioSource>().Count(source => source.isPlaying && source.clip.name == "Ambiance");

    [Fact]
    public void TheLevelLoadsOnceBehindTheFadeWithTheMusicAndACarParksAtAStation()
    {
        int loads = Start();
        Assert.NotNull(LevelManager.Instance.CurrentLevel);
        Assert.Equal(0f, Object.FindObjectOfType<FadeImage>().GetComponent<CanvasGroup>().alpha);
        Assert.Equal(1, MusicPlaying());

        // Loaded once: the level is not loaded again, nor the music started again.
        EngineLoop.Run(20f);
        Assert.Equal(1, loads);
        Assert.Equal(1, MusicPlaying());
        Assert.Contains(Object.FindObjectsOfType<Car>(), car => car.InStation && car.CurrentLane.CarIsParked);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ResetGameFromTheOverlayClearsTheSaveAndReloadsLevelOne()
    {
        Start();
        Level first = LevelManager.Instance.CurrentLevel;
        Vault.Account player = Vault.Open("player");
        player.Gain(Scenes.Money, 50f);
        PlayerPrefs.SetInt("TutoFirstTime", 0);

        // The overlay's minion whose target is the GameManager must hold exactly one MethodAgent;
        // its execute button runs the reset.
        MethodAgent reset = Object.FindObjectOfType<OrionGUI>().minions.Single(m => m.target is GameManager).agents.OfType<MethodAgent>().Single();
        reset.executeButton.onClick.Invoke();
        EngineLoop.Run(0.5f);

        // The level object from before the reset is destroyed, and level index 0 is current again.
        Assert.True(first == null);
        Assert.Equal(0, LevelManager.Instance.ActiveLevelData.Index);
        Assert.True(Object.FindObjectOfType<FuelStation>().IsFirstTime);
        Assert.Equal(0f, player.Get(Scenes.Money));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
