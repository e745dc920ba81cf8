using System;
using System.Reflection;
using Xunit;

// The engine stand-in is static (one scene, one clock): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Sets and reads fields (private serialized ones too) as the inspector would.</summary>
public static class TestUtil
{
    static FieldInfo Field(object target, string field)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    public static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);
    public static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);
}

public class TestLevel : DalbeNix.LevelManager.Levels.Scenes.SceneLevel { }
