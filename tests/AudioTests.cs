/*
 * Tests for the audio and vibration managers, run on a stepped engine loop. The Data and Manager
 * helpers build sounds and a manager whose single "SFX" channel pool is set up at Awake. Tests
 * then drive playback through names, enum values, data assets and scene ids, and read the results
 * off the pooled AudioSource components. Each test starts with EngineLoop.Reset, so no sound,
 * source or saved setting carries over between tests.
 */
using System.Collections.Generic;
using DalbeNix.AudioManager;
using DalbeNix.VibrationManager;
using ENUMS;
using Lofelt.NiceVibrations;
using UnityEngine;
using Xunit;

public class AudioTests
{
    private enum Sound { Click }

    /// <summary>
    /// Builds a sound asset with a one-second mono clip (44100 samples at 44100 Hz) on the "SFX"
    /// channel, with a full volume unless one is given.
    /// </summary>
    private static AudioData Data(string name, float volume = 1f)
    {
        AudioData data = ScriptableObject.CreateInstance<AudioData>();
        data.name = name;
        data.clip = AudioClip.Create(name, 44100, 1, 44100, false);
        data.channel = Channels.GetWithName("SFX");
        data.volume = volume;
        return data;
    }

    // As the scene holds it: one "SFX" channel, fields set before Awake.
    private static AudioSource[] Manager(out AudioManager manager, int sources, bool canOverride, params AudioData[] sounds)
    {
        // The object stays inactive while the component is added, so the channel list below is
        // already in place when Awake builds the pool on activation.
        GameObject gameObject = new GameObject("AudioManager");
        gameObject.SetActive(false);
        manager = gameObject.AddComponent<AudioManager>();
        manager.globalVolume = 1f;
        manager.channelsData = new List<AudioManager.ChannelData>
        {
            new AudioManager.ChannelData {name = "SFX", maxAudioSources = sources, canOverride = canOverride, audioDataList = new List<AudioData>(sounds)}
        };
        gameObject.SetActive(true);
        // The pool's sources are created as children at Awake, so this array holds one source per
        // maxAudioSources in creation order.
        return gameObject.GetComponentsInChildren<AudioSource>();
    }

    [Fact]
    public void PlaysPausesResumesAndStopsANamedSoundOnItsChannelPool()
    {
        EngineLoop.Reset();
        AudioData click = Data("Click");
        AudioSource[] sources = Manager(out AudioManager manager, 2, false, click);

        // The string and the enum value both reach the same AudioData, and each call takes the
        // next free one of the two pooled sources.
        manager.Play("Click");
        manager.Play(Sound.Click);
        Assert.True(sources[0].isPlaying && sources[1].isPlaying);

        // Pause by asset, Resume by name and Stop by enum all act on every source playing that
        // sound.
        manager.Pause(click);
        Assert.False(sources[0].isPlaying || sources[1].isPlaying);
        manager.Resume("Click");
        Assert.True(sources[0].isPlaying && sources[1].isPlaying);
        manager.Stop(Sound.Click);
        Assert.False(sources[0].isPlaying || sources[1].isPlaying);
    }

    [Fact]
    public void ChangesTheVolumeMutesAndStopsAll()
    {
        EngineLoop.Reset();
        AudioSource[] sources = Manager(out AudioManager manager, 2, false, Data("Click", 0.5f));
        manager.Play("Click");

        // Source volume is the global volume times the sound's own volume: 0.5 × 0.5 = 0.25.
        manager.ChangeVolume(0.5f);
        Assert.Equal(0.25f, sources[0].volume);
        manager.Mute(Channels.GetWithName("SFX"), true);
        Assert.True(sources[0].mute && sources[1].mute);
        manager.MuteAllChannels(false);
        Assert.False(sources[0].mute || sources[1].mute);
        manager.StopAll();
        Assert.False(sources[0].isPlaying);
    }

    [Fact]
    public void PlaysTheSceneAudioObjectFoundByItsIdAtTheCallersPlace()
    {
        EngineLoop.Reset();
        AudioData repair = Data("Repair");
        Manager(out _, 1, false, repair);
        AudioObject placed = new GameObject("Repair sound").AddComponent<AudioObject>();
        placed.AudioID = AudioObjectID.WorkerRepair;
        placed.audioData = repair;
        GameObject worker = new GameObject("Worker");
        worker.transform.position = new Vector3(3f, 0f, 2f);
        EngineLoop.Step(0.02f);

        // The static call needs no manager reference: it finds the placed AudioObject by id, moves
        // it to the worker's position (3, 0, 2) and plays its source.
        AudioManager.Play(AudioObjectID.WorkerRepair, worker);

        Assert.True(placed.source.isPlaying);
        Assert.Equal(worker.transform.position, placed.transform.position);
    }

    [Fact]
    public void AnUnknownIdPlaysNothing()
    {
        EngineLoop.Reset();
        AudioSource[] sources = Manager(out AudioManager manager, 1, true, Data("Click"));

        // Neither the name nor the id is registered, so nothing plays and neither call throws.
        manager.Play("Missing");
        AudioManager.Play(AudioObjectID.WorkerRepair, new GameObject("Worker"));

        Assert.False(sources[0].isPlaying);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void AFullChannelTakesItsOldestSourceWhenItCanOverrideElseAddsAMutedOneLikeTheOthers(bool canOverride)
    {
        EngineLoop.Reset();
        AudioData first = Data("First"), second = Data("Second");
        AudioSource[] sources = Manager(out AudioManager manager, 1, canOverride, first, second);

        // Muting comes first, so the asserts below show that a reused or newly added source takes
        // on the channel's mute.
        manager.MuteAllChannels(true);
        manager.Play(first);
        manager.Play(second);

        AudioSource[] now = manager.GetComponentsInChildren<AudioSource>();
        // With one source, an overriding channel hands the oldest source to the second sound and
        // stays at one source; otherwise source 0 keeps the first clip and a second source is
        // added for the new sound.
        Assert.Same(canOverride ? second.clip : first.clip, sources[0].clip);
        Assert.Equal(canOverride ? 1 : 2, now.Length);
        Assert.Same(second.clip, now[now.Length - 1].clip);
        Assert.All(now, source => Assert.True(source.isPlaying && source.mute));
    }

    [Fact]
    public void AMutedChannelStaysMutedForTheNextSound()
    {
        EngineLoop.Reset();
        AudioSource[] sources = Manager(out AudioManager manager, 1, true, Data("Click"));

        manager.MuteAllChannels(true);
        manager.Play("Click");

        Assert.True(sources[0].isPlaying && sources[0].mute);
    }

    [Fact]
    public void VibratesOnlyWhileTheSavedSettingIsOn()
    {
        EngineLoop.Reset();
        VibrationManager vibration = new GameObject("VibrationManager").AddComponent<VibrationManager>();

        // After the reset the setting is off, so no haptic is sent.
        vibration.Vibrate(HapticPatterns.PresetType.Success);
        Assert.Null(HapticPatterns.LastHaptic);

        // Switching turns vibration on and saves it as 1 under "VibrationEnabled".
        vibration.SwitchVibration();
        vibration.Vibrate(HapticPatterns.PresetType.Success);
        Assert.Equal("Success", HapticPatterns.LastHaptic);
        Assert.Equal(1, PlayerPrefs.GetInt("VibrationEnabled"));
    }
}
