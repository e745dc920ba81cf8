// The start of the game: the host builds the boot scene, runs the player loop for a while and
// prints what the game logs, with a line on the level each few seconds.
using System.Linq;
using CAR;
using DalbeNix.LevelManager;
using UnityEngine;

static class Program
{
    const float Seconds = 60f;

    static void Main()
    {
        Scene.BuildBoot();
        for (float t = 0; t < Seconds; t += 5f)
        {
            EngineLoop.Run(5f);
            Debug.Log($"[{Time.time:0}s] {Scene.Status()}");
        }
    }
}
