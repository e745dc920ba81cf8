// Stand-in for Unity's JsonUtility: JSON of serialized fields (public or [SerializeField]) of
// primitives, strings, enums (as numbers), structs such as vectors ({"x":..}), [Serializable]
// classes, arrays and List<T>; an Object reference is written as {"instanceID":n} and not read back.
using System;
using System.Collections;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static partial class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
            => obj == null ? "" : WriteObject(obj).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type) => Fill(JsonNode.Parse(json).AsObject(), Serialized.Create(type));
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => Fill(JsonNode.Parse(json).AsObject(), objectToOverwrite);

        static JsonObject WriteObject(object obj)
        {
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            var json = new JsonObject();
            foreach (FieldInfo f in Serialized.Fields(obj.GetType(), false))
                if (Serialized.Supported(f.FieldType)) json[f.Name] = Write(f.GetValue(obj), f.FieldType);
            return json;
        }

        static JsonNode Write(object v, Type t)
        {
            if (t == typeof(string)) return JsonValue.Create((string)v ?? "");
            if (t.IsEnum) return JsonValue.Create(Convert.ToInt64(v));
            switch (v)
            {
                case bool b: return JsonValue.Create(b);
                case float f: return JsonValue.Create(f);
                case double d: return JsonValue.Create(d);
                case ulong u: return JsonValue.Create(u);
            }
            if (t.IsPrimitive) return JsonValue.Create(Convert.ToInt64(v));
            if (typeof(Object).IsAssignableFrom(t)) return new JsonObject { ["instanceID"] = v is Object o && o ? o.GetInstanceID() : 0 };
            if (Serialized.IsList(t))
            {
                var array = new JsonArray();
                if (v != null)
                    foreach (object item in (IList)v) array.Add(Write(item, Serialized.Element(t)));
                return array;
            }
            return v == null ? null : WriteObject(v);
        }

        static object Fill(JsonObject json, object target)
        {
            foreach (FieldInfo f in Serialized.Fields(target.GetType(), false))
                if (Serialized.Supported(f.FieldType) && json.TryGetPropertyValue(f.Name, out JsonNode node))
                    f.SetValue(target, Read(node, f.FieldType, f.GetValue(target)));
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return target;
        }

        static object Read(JsonNode node, Type t, object current)
        {
            if (node == null) return t.IsValueType ? current : null;
            if (t == typeof(string)) return node.GetValue<string>();
            if (t == typeof(bool)) return node.GetValue<bool>();
            if (t.IsEnum) return Enum.ToObject(t, node.GetValue<long>());
            if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(node.GetValue<double>(), t);
            if (t.IsPrimitive) return Convert.ChangeType(node.GetValue<long>(), t);
            if (typeof(Object).IsAssignableFrom(t)) return current;
            if (Serialized.IsList(t))
            {
                JsonArray array = node.AsArray();
                Type et = Serialized.Element(t);
                IList list = t.IsArray ? Array.CreateInstance(et, array.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < array.Count; i++)
                {
                    object item = Read(array[i], et, null);
                    if (t.IsArray) list[i] = item; else list.Add(item);
                }
                return list;
            }
            return Fill(node.AsObject(), current ?? Serialized.Create(t));
        }
    }
}
