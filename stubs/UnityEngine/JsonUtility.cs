// Stand-in for UnityEngine.JsonUtility: JSON to and from the engine's saved fields, handed on to
// System.Text.Json. The saved fields are the public ones and the private ones marked
// [SerializeField] (not static, readonly or [NonSerialized]) whose type is a primitive, an enum,
// a string, a [Serializable] class or struct, or an array or List<> of these. Fields absent from
// the JSON (or null there) keep their value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)Read(JsonDocument.Parse(json).RootElement, typeof(T), null, true);

        public static void FromJsonOverwrite(string json, object objectToOverwrite) => Fill(objectToOverwrite, JsonDocument.Parse(json).RootElement);

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            var stream = new System.IO.MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                Write(writer, obj, obj.GetType(), true);
            }
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        private static bool IsLeaf(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string);

        private static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        private static bool IsComposite(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");

        private static bool IsSaved(Type t) => IsLeaf(t) || IsComposite(t) || (ElementType(t) is Type e && (IsLeaf(e) || IsComposite(e)));

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new Stack<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Push(t);
            }
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSaved(f.FieldType));
        }

        private static void Fill(object obj, JsonElement json)
        {
            if (json.ValueKind != JsonValueKind.Object)
            {
                return;
            }
            foreach (FieldInfo field in Fields(obj.GetType()))
            {
                if (json.TryGetProperty(field.Name, out JsonElement value) && value.ValueKind != JsonValueKind.Null)
                {
                    field.SetValue(obj, Read(value, field.FieldType, field.GetValue(obj), false));
                }
            }
        }

        private static object Read(JsonElement json, Type type, object existing, bool top)
        {
            if (IsLeaf(type))
            {
                return json.Deserialize(type);
            }
            if (!top && ElementType(type) is Type elementType)
            {
                var items = json.EnumerateArray().Select(item => Read(item, elementType, null, false)).ToList();
                IList list = type.IsArray ? Array.CreateInstance(elementType, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    if (type.IsArray) list[i] = items[i]; else list.Add(items[i]);
                }
                return list;
            }
            object obj = existing ?? Activator.CreateInstance(type, true);
            Fill(obj, json);
            return obj;
        }

        private static void Write(Utf8JsonWriter writer, object value, Type type, bool top)
        {
            if (IsLeaf(type))
            {
                JsonSerializer.Serialize(writer, value ?? "", type);
            }
            else if (!top && ElementType(type) is Type elementType)
            {
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)value ?? new object[0])
                {
                    Write(writer, item, elementType, false);
                }
                writer.WriteEndArray();
            }
            else
            {
                value = value ?? Activator.CreateInstance(type, true);
                writer.WriteStartObject();
                foreach (FieldInfo field in Fields(value.GetType()))
                {
                    writer.WritePropertyName(field.Name);
                    Write(writer, field.GetValue(value), field.FieldType, false);
                }
                writer.WriteEndObject();
            }
        }
    }
}
