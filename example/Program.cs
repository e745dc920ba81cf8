// The start of the game: the host builds the boot scene, runs the player loop for a minute of game
// time and prints what the game logs, with what happens to the cars and the money.
using System.Collections.Generic;
using System.Linq;
using CAR;
using DalbeNix.HyperCasualKit;
using UnityEngine;

static class Program
{
    const float Seconds = 60f;

    static readonly Dictionary<Car, (string Id, string Where)> Cars = new Dictionary<Car, (string, string)>();
    static float Money;
    static bool Faded;
    static readonly HashSet<AudioSource> Playing = new HashSet<AudioSource>();

    static void Main()
    {
        Scenes.BuildBoot();
        EngineLoop.OnFrame += Watch;
        EngineLoop.Run(Seconds);
    }

    static void Print(string line) => Debug.Log($"[{Time.time,5:0.0}s] {line}");

    /// <summary>Each frame: the cars that came, moved on or left, the fade, the sounds started and
    /// the player's money.</summary>
    static void Watch()
    {
        foreach (Car car in Object.FindObjectsOfType<Car>())
        {
            Lane lane = car.CurrentLane;
            Station station = car.CurrentCarZone as Station;
            string where = lane != null && lane.CurrentCar == car && lane.CarIsParked ? $"waits at {lane.Station.name}'s {lane.name}"
                : station == null ? "drives on the road"
                : station.GetLanes(false).Any(l => l.WaitingCars.Contains(car)) ? $"queues at {station.name}" : $"drives into {station.name}";
            if (!Cars.TryGetValue(car, out var known)) Print($"car {car.Id} spawned");
            if (known.Where != where) Print($"car {car.Id} {where}");
            Cars[car] = (car.Id, where);
        }
        foreach (Car gone in Cars.Keys.Where(car => car == null).ToList())
        {
            Print($"car {Cars[gone].Id} left");
            Cars.Remove(gone);
        }
        if (!Faded && (Faded = FadeImage.Instance.GetComponent<CanvasGroup>().alpha == 0f)) Print("the fade is gone");
        foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>())
        {
            if (!source.isPlaying) Playing.Remove(source);
            else if (Playing.Add(source)) Print($"plays {source.clip.name}");
        }
        PlayerController player = Object.FindObjectOfType<PlayerController>();
        if (player != null && player.Account().Get(Scenes.Money) != Money)
            Print($"money: {Money = player.Account().Get(Scenes.Money)}");
    }
}
