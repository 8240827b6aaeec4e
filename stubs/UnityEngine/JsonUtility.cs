// Stand-in for UnityEngine.JsonUtility: JSON to and from an object's saved fields, handed on to
// System.Text.Json. The saved fields are the public ones and the private ones marked
// [SerializeField] (not static or readonly) whose type is a primitive, an enum or a string, which is
// all the game's JSON types hold. Fields absent from the JSON (or null there) keep their value.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            object obj = Activator.CreateInstance(typeof(T), true);
            FromJsonOverwrite(json, obj);
            return (T)obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonElement root = JsonDocument.Parse(json).RootElement;
            if (root.ValueKind != JsonValueKind.Object)
            {
                return;
            }
            foreach (FieldInfo field in Fields(objectToOverwrite.GetType()))
            {
                if (root.TryGetProperty(field.Name, out JsonElement value) && value.ValueKind != JsonValueKind.Null)
                {
                    field.SetValue(objectToOverwrite, value.Deserialize(field.FieldType));
                }
            }
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            return JsonSerializer.Serialize(Fields(obj.GetType()).ToDictionary(f => f.Name, f => f.GetValue(obj)), new JsonSerializerOptions { WriteIndented = prettyPrint });
        }

        private static IEnumerable<FieldInfo> Fields(Type type) =>
            type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    && (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string)));
    }
}
