/*
 * Tests for the core helpers: file saves, element stores, extension methods, device measures and
 * the app version check. They also cover a few effect scripts that fade lights, spin objects and
 * randomise pitch. Private fields are reached by name through TestUtil, and time passes only
 * through EngineLoop steps. Files written by the save tests are deleted at the end, so a later run
 * starts with no file on disk.
 */
using System.Collections.Generic;
using System.IO;
using DalbeNix.Core.DesignPatterns.Datastores;
using DalbeNix.Core.Extensions;
using DalbeNix.Core.Helpers;
using DalbeNix.Core.Save;
using DalbeNix.Core.Save.Examples;
using UnityEngine;
using Xunit;

public class CoreTests
{
    /// <summary>
    /// An empty concrete Element so a Store can hold instances and give each one a Guid.
    /// </summary>
    public class Part : Element { }

    /// <summary>
    /// Holds one public field and one private serialized field, so copying can be checked for both
    /// kinds.
    /// </summary>
    public class Marker : MonoBehaviour
    {
        public int value;
        [SerializeField] private string label;
    }

    private static ContactPoint Contact(Vector3 point, Vector3 normal)
    {
        // ContactPoint is a struct: it is boxed first so the reflective writes change this one
        // copy, which is then unboxed with both fields set.
        object contact = new ContactPoint();
        TestUtil.Set(contact, "m_Point", point);
        TestUtil.Set(contact, "m_Normal", normal);
        return (ContactPoint) contact;
    }

    [Fact]
    public void SaveManagerRoundTripsExampleSaveDataThroughAFile()
    {
        EngineLoop.Reset();
        string path = Path.Combine(Application.persistentDataPath, "example.save");
        var data = ScriptableObject.CreateInstance<ExampleSaveData>();
        data.CreateDefault();
        data.ChangeData();
        // Writes the changed example data to a file under the persistent data path, and Load reads
        // it back as a new instance.
        SaveManager<ExampleSaveData>.Save(data, path);

        var loaded = (ExampleSaveData) SaveManager<ExampleSaveData>.Load(path);
        Assert.Equal(data.ToText(), loaded.ToText());
        Assert.Equal(unchecked((int) 0xDEADFACE), loaded.score);
        var target = ScriptableObject.CreateInstance<ExampleSaveData>();
        // The test expects LoadTo to report false when the file was read, with its data copied
        // into the target.
        Assert.False(SaveManager<ExampleSaveData>.LoadTo(target, path));
        Assert.Equal(data.ToText(), target.ToText());

        SaveManager<ExampleSaveData>.DeleteSaveFile(path);
        // Once the file is deleted, Load returns null, and LoadTo below reports true and leaves
        // the defaulted target with the asserted score.
        Assert.Null(SaveManager<ExampleSaveData>.Load(path));
        target.CreateDefault();
        Assert.True(SaveManager<ExampleSaveData>.LoadTo(target, path));
        Assert.Equal(0xC0FFEE, target.score);
    }

    [Fact]
    public void StoreFindsElementsByGuidAndName()
    {
        EngineLoop.Reset();
        var wheel = ScriptableObject.CreateInstance<Part>();
        wheel.name = "Wheel";
        var door = ScriptableObject.CreateInstance<Part>();
        door.name = "Door";
        var store = ScriptableObject.CreateInstance<Store<Part>>();
        TestUtil.Set(store, "elements", new List<Part> { wheel, door });

        // Both lookups scan the elements list, and an unknown key gives null rather than throwing.
        Assert.Same(door, store.GetElementByGuid(door.Guid));
        Assert.Same(wheel, store.GetElementByName("Wheel"));
        Assert.Null(store.GetElementByGuid("missing"));
        Assert.Null(store.GetElementByName("Hood"));
    }

    [Fact]
    public void StoreSaveSavesAndReloads()
    {
        EngineLoop.Reset();
        var save = ScriptableObject.CreateInstance<StoreSave>();
        save.Load();
        // Writing "a" twice keeps the last value, so a fresh instance reads "2" after the save.
        save.SetData("a", "1");
        save.SetData("a", "2");
        save.SetData("b", "3");
        save.Save();

        var reloaded = ScriptableObject.CreateInstance<StoreSave>();
        reloaded.Load();
        Assert.Equal("2", reloaded.GetData("a"));
        Assert.Equal("3", reloaded.GetData("b"));
        Assert.Null(reloaded.GetData("c"));
        // Deleting the file keeps the next test or run from loading these values.
        reloaded.DeleteFile();
    }

    [Fact]
    public void ExtensionsGiveTheirResults()
    {
        EngineLoop.Reset();
        var cam = new GameObject("cam").AddComponent<Camera>();
        cam.cullingMask = 0b1111;
        // Hiding 0b0110 from 0b1111 leaves 0b1001. Layer 1 is now hidden, so 0b0011 is not fully
        // included until it is shown again.
        cam.LayerCullingHide(0b0110);
        Assert.Equal(0b1001, cam.cullingMask);
        Assert.False(cam.LayerCullingIncludes(0b0011));
        cam.LayerCullingShow(0b0010);
        Assert.True(cam.LayerCullingIncludes(0b0011));

        var collision = new Collision();
        TestUtil.Set(collision, "m_Contacts", new[] { Contact(Vector3.zero, Vector3.up), Contact(new Vector3(2, 0, 4), Vector3.right) });
        // The normals up and right average to (0.5, 0.5, 0) without being normalised. The points
        // (0,0,0) and (2,0,4) average to (1,0,2), and a collision with no contacts gives zero for
        // both.
        Assert.Equal(new Vector3(0.5f, 0.5f, 0f), collision.GetAverageNormal());
        Assert.Equal(new Vector3(1f, 0f, 2f), collision.GetAverageCenter());
        Assert.Equal(Vector3.zero, new Collision().GetAverageNormal());
        Assert.Equal(Vector3.zero, new Collision().GetAverageCenter());

        Assert.Equal(Color.red, "#FF0000".HexToColor());
        // Text that does not parse as a colour gives black.
        Assert.Equal(Color.black, "not a colour".HexToColor());
        // WithColor takes blue's red, green and blue but keeps the 0.5 alpha set just before.
        Assert.Equal(new Color(0f, 0f, 1f, 0.5f), Color.red.WithAlpha(0.5f).WithColor(Color.blue));

        // -7 divided by 2 gives -3 with remainder -1, since -7 = 2 × -3 - 1.
        Assert.Equal(-3, MathX.EuclidianDivision(-7, 2, out int r));
        Assert.Equal(-1, r);
        Assert.Equal(6, MathX.PGCD(12, 18));
        // 5 sits halfway along 0 to 10, so it maps halfway along 0 to 100.
        Assert.Equal(50f, MathX.Remap(5, 0, 10, 0, 100));
        // The upper bound counts as inside.
        Assert.True(2f.Inside(1f, 2f));
        Assert.True(((LayerMask) (1 << 4)).Contains(4));
        Assert.False(((LayerMask) (1 << 4)).Contains(5));

        var root = new GameObject("root");
        var child = new GameObject("child");
        child.transform.SetParent(root.transform);
        new GameObject("grandchild").transform.SetParent(child.transform);
        // The recursive call reaches the grandchild, two levels down.
        root.SetLayer(7, recursively: true);
        Assert.Equal(7, child.transform.GetChild(0).gameObject.layer);
        var marker = root.GetOrAddComponent<Marker>();
        // A second call returns the component already there instead of adding another one.
        Assert.Same(marker, root.GetOrAddComponent<Marker>());
        marker.value = 5;
        TestUtil.Set(marker, "label", "copied");
        var copy = child.CopyComponent(marker);
        // The copy on the child gets both the public value and the private serialized label.
        Assert.Equal(5, copy.value);
        Assert.Equal("copied", TestUtil.Get<string>(copy, "label"));
        // Copying a Marker's fields onto a Camera gives null.
        Assert.Null(cam.CopyFieldsOf(marker));
        child.transform.position = new Vector3(10, 0, 0);
        // Only the copy on the child at (10,0,0) is 1 unit from (9,0,0); the root's marker at the
        // origin is 9 units away.
        Assert.Same(copy, GameObjectX.FindClosestObjectsOfType<Marker>(new Vector3(9, 0, 0)));

        Assert.Null(ObjectX.SafeDestroy(child));
        EngineLoop.Step(0.02f);
        // Destruction takes effect after the step, and Unity's overloaded == then treats the
        // destroyed object as null.
        Assert.True(child == null);
    }

    [Fact]
    public void DeviceMeasuresTheScreenAndTellsRatioChanges()
    {
        EngineLoop.Reset();
        // A 1536 × 2048 screen at 264 dpi counts as a tablet, and 264 / 2.54 gives about 103.94
        // pixels per cm.
        EngineLoop.SetScreen(1536, 2048, 264f);
        var told = new List<float>();
        Device.OnRatioChanged += () => told.Add(Device.Ratio);
        Assert.NotNull(Device.Instance);
        Assert.True(Device.IsTablet);
        Assert.Equal(264f / 2.54f, Device.PxPerCm, 3);
        Assert.Equal(0.155f, Device.Ratio, 3);

        // After the switch to a 1080 × 1920 screen at 440 dpi, two steps pass before the device
        // reads as a phone.
        EngineLoop.SetScreen(1080, 1920, 440f);
        EngineLoop.Step(0.02f);
        EngineLoop.Step(0.02f);
        Assert.True(Device.IsPhone);
        EngineLoop.SetScreen(1080, 1920, 0f);
        EngineLoop.Run(0.1f);
        // The handler collects each reported ratio, rounded to three places for the compare.
        Assert.Equal(new[] { 0.155f, 0f, 0f }, told.ConvertAll(r => (float) System.Math.Round(r, 3)));
    }

    [Fact]
    public void AppVersionTellsOfAnUpdate()
    {
        EngineLoop.Reset();
        // The check runs once a process; the game's start (StartTests) may have run it already.
        typeof(AppVersion).GetField("isInitialized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        // A stored version unlike the running one makes the callback get both versions and
        // overwrite the stored one.
        PlayerPrefs.SetString("AppVersion", "0.9");
        string from = null, to = null;
        AppVersion.Instance.WhenUpdated((previous, current) => { from = previous; to = current; });
        Assert.Equal("0.9", from);
        Assert.Equal(Application.version, to);
        Assert.Equal(Application.version, PlayerPrefs.GetString("AppVersion"));
    }

    [Fact]
    public void LightFadesDimTheirLightOverTheirLife()
    {
        EngineLoop.Reset();
        var toon = new GameObject("toon");
        toon.AddComponent<Light>().intensity = 2f;
        var toonFade = toon.AddComponent<EpicToonFX.ETFXLightFade>();
        // A light of intensity 2 with a 1 s life is near 1 after 0.5 s, and the whole object is
        // destroyed once the life is over.
        toonFade.life = 1f;
        toonFade.killAfterLife = true;
        var parent = new GameObject("bullet");
        var arsenal = new GameObject("arsenal");
        arsenal.transform.SetParent(parent.transform);
        var arsenalFade = arsenal.AddComponent<PolygonArsenal.PolygonLightFade>();
        // The fade's own light starts at 4 with a 2 s life, so it is near 3 after 0.5 s. Later
        // only the fade component is removed, and the parent stays.
        arsenal.GetComponent<Light>().intensity = 4f;
        arsenalFade.life = 2f;

        EngineLoop.Run(0.5f);
        Assert.InRange(toon.GetComponent<Light>().intensity, 0.9f, 1.1f);
        Assert.InRange(arsenal.GetComponent<Light>().intensity, 2.9f, 3.1f);
        EngineLoop.Run(0.6f);
        Assert.True(toon == null);
        EngineLoop.Run(1.5f);
        Assert.True(arsenal.GetComponent<PolygonArsenal.PolygonLightFade>() == null);
        Assert.True(parent != null);
    }

    [Fact]
    public void RotationHelpersSpinInTheirSpace()
    {
        EngineLoop.Reset();
        var tilted = Quaternion.Euler(90, 0, 0);
        // At 90 degrees a second for 1 s, the local spin turns about the tilted object's own axis
        // (tilted × spin), while the world spin is applied on the left (spin × tilted).
        var local = new GameObject("local").AddComponent<EpicToonFX.ETFXRotation>();
        local.transform.rotation = tilted;
        local.rotateVector = new Vector3(0, 90, 0);
        var world = new GameObject("world").AddComponent<PolygonArsenal.PolygonRotation>();
        world.transform.rotation = tilted;
        world.rotateVector = new Vector3(0, 90, 0);
        world.rotateSpace = PolygonArsenal.PolygonRotation.spaceEnum.World;

        EngineLoop.Run(1f);
        Assert.True(Quaternion.Angle(tilted * Quaternion.Euler(0, 90, 0), local.transform.rotation) < 1f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0) * tilted, world.transform.rotation) < 1f);
    }

    [Fact]
    public void PitchRandomizerSetsPitchInRange()
    {
        EngineLoop.Reset();
        var go = new GameObject("fx");
        go.AddComponent<AudioSource>().pitch = 2f;
        // 10 percent of a pitch of 2 gives a range of 1.8 to 2.2, and the pitch is already changed
        // after one step.
        go.AddComponent<EpicToonFX.ETFXPitchRandomizer>().randomPercent = 10f;
        EngineLoop.Step(0.02f);
        Assert.InRange(go.GetComponent<AudioSource>().pitch, 1.8f, 2.2f);
        Assert.NotEqual(2f, go.GetComponent<AudioSource>().pitch);
    }
}
