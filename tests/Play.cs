using System;
using System.IO;
using CAR;
using DalbeNix.VirtualJoysticks;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The game as the program starts it (Scenes.BuildBoot, a new profile unless a save is
/// given; the cars drawn from the seed), its level loaded, played by the stick.</summary>
public static class Play
{
    public static PlayerController Boot(int seed, string save = null)
    {
        // The engine's reset forgets the prefs where it is left, not the save's: a restart.
        EngineLoop.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "play-tests-" + Guid.NewGuid()));
        EngineLoop.Reset();
        UnityEngine.Random.InitState(seed);
        EngineLoop.SetPersistentDataPath(save ?? Path.Combine(Path.GetTempPath(), "play-tests-" + Guid.NewGuid()));
        Scenes.BuildBoot();
        EngineLoop.Run(3f);
        return Object.FindObjectOfType<PlayerController>();
    }

    /// <summary>Steers the player through the points (x, z) with the finger on the stick, which is
    /// left held at its rest point: the time the walk took.</summary>
    public static float Walk(params (float x, float z)[] points)
    {
        float start = Time.time;
        Vector2 rest = Object.FindObjectOfType<VirtualJoystick>().StartPosition;
        Transform player = Object.FindObjectOfType<PlayerController>().transform;
        foreach (var (x, z) in points)
        {
            for (int frame = 0; ; frame++)
            {
                Vector2 way = new Vector2(x - player.position.x, z - player.position.z);
                if (way.magnitude < 0.1f) break;
                Assert.True(frame < 3000, $"the player at {player.position} does not reach ({x}, {z})");
                EngineLoop.SetMouse(rest + way.normalized * 100f, true);
                EngineLoop.Step(1f / 60f);
            }
            EngineLoop.SetMouse(rest, true);
            EngineLoop.Step(1f / 60f);
        }
        return Time.time - start;
    }

    public static void Release(float seconds = 0.1f)
    {
        EngineLoop.SetMouse(Object.FindObjectOfType<VirtualJoystick>().StartPosition, false);
        EngineLoop.Run(seconds);
    }
}
