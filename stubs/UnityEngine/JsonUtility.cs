// Stand-in for UnityEngine.JsonUtility: Unity's serializer rules over System.Text.Json. Public
// (and [SerializeField]) fields of the object and of [Serializable] classes/structs, arrays and
// List<T> of those, enums as numbers, primitives and strings; properties, Unity objects and
// other types are skipped. Missing or unknown JSON fields are ignored (fields keep their defaults).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return default(T);
            JsonNode node;
            try
            {
                node = JsonNode.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            JsonObject obj = node as JsonObject;
            if (obj == null) throw new ArgumentException("JSON must represent an object type.");
            return (T)ReadObject(typeof(T), obj);
        }

        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            using (MemoryStream stream = new MemoryStream())
            {
                JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
                {
                    WriteObject(writer, obj, 0);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        // The serialized fields of a type, base class fields first, in declaration order.
        private static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                List<FieldInfo> own = new List<FieldInfo>();
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly
                        && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSupported(f.FieldType, true))
                    {
                        own.Add(f);
                    }
                }
                fields.InsertRange(0, own);
            }
            return fields;
        }

        private static bool IsSimple(Type type)
        {
            return type == typeof(string) || type.IsEnum || (type.IsPrimitive && type != typeof(IntPtr) && type != typeof(UIntPtr));
        }

        private static bool IsSerializableObject(Type type)
        {
            return !type.IsPrimitive && !type.IsEnum && !type.IsAbstract && !type.IsGenericTypeDefinition
                && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray && type.GetArrayRank() == 1) return type.GetElementType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return type.GetGenericArguments()[0];
            return null;
        }

        private static bool IsSupported(Type type, bool allowCollection)
        {
            if (IsSimple(type) || IsSerializableObject(type)) return true;
            Type element = ElementType(type);
            return allowCollection && element != null && IsSupported(element, false);
        }

        private static object NewInstance(Type type)
        {
            return type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        private static object ReadObject(Type type, JsonObject obj)
        {
            object result = NewInstance(type);
            foreach (FieldInfo f in Fields(type))
            {
                JsonNode node;
                object value;
                if (obj.TryGetPropertyValue(f.Name, out node) && node != null && TryRead(f.FieldType, node, out value))
                {
                    f.SetValue(result, value);
                }
            }
            return result;
        }

        private static bool TryRead(Type type, JsonNode node, out object value)
        {
            value = null;
            if (IsSimple(type))
            {
                JsonElement element;
                return node is JsonValue && ((JsonValue)node).TryGetValue(out element) && TryReadSimple(type, element, out value);
            }
            Type elementType = ElementType(type);
            if (elementType != null)
            {
                JsonArray array = node as JsonArray;
                if (array == null) return false;
                IList list = type.IsArray ? (IList)Array.CreateInstance(elementType, array.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < array.Count; i++)
                {
                    object item;
                    if (array[i] == null || !TryRead(elementType, array[i], out item)) item = elementType.IsValueType ? Activator.CreateInstance(elementType) : null;
                    if (type.IsArray) list[i] = item;
                    else list.Add(item);
                }
                value = list;
                return true;
            }
            JsonObject obj = node as JsonObject;
            if (obj == null) return false;
            value = ReadObject(type, obj);
            return true;
        }

        // Numbers, strings and booleans, converted leniently between each other as far as they go.
        private static bool TryReadSimple(Type type, JsonElement element, out object value)
        {
            value = null;
            string text;
            switch (element.ValueKind)
            {
                case JsonValueKind.String: text = element.GetString(); break;
                case JsonValueKind.Number: text = element.GetRawText(); break;
                case JsonValueKind.True: text = "true"; break;
                case JsonValueKind.False: text = "false"; break;
                default: return false;
            }
            if (type == typeof(string))
            {
                value = text;
                return true;
            }
            if (type == typeof(bool))
            {
                bool flag;
                double number;
                if (bool.TryParse(text, out flag)) value = flag;
                else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) value = number != 0;
                return value != null;
            }
            if (type == typeof(char))
            {
                if (text.Length == 0) return false;
                value = text[0];
                return true;
            }
            Type numberType = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
            try
            {
                long integer;
                double real;
                if (numberType == typeof(float) || numberType == typeof(double))
                {
                    if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out real)) return false;
                    value = Convert.ChangeType(real, numberType, CultureInfo.InvariantCulture);
                }
                else if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
                {
                    value = Convert.ChangeType(integer, numberType, CultureInfo.InvariantCulture);
                }
                else if (numberType == typeof(ulong) && ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out ulong big))
                {
                    value = big;
                }
                else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
                {
                    value = Convert.ChangeType(Math.Truncate(real), numberType, CultureInfo.InvariantCulture);
                }
                else return false;
            }
            catch (OverflowException)
            {
                return false;
            }
            if (type.IsEnum) value = Enum.ToObject(type, value);
            return true;
        }

        private static void WriteObject(Utf8JsonWriter writer, object obj, int depth)
        {
            writer.WriteStartObject();
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                Type type = f.FieldType;
                if (depth >= MaxDepth && !IsSimple(type)) continue;
                writer.WritePropertyName(f.Name);
                WriteValue(writer, type, f.GetValue(obj), depth);
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, Type type, object value, int depth)
        {
            if (type == typeof(string)) writer.WriteStringValue((string)value ?? "");
            else if (type == typeof(bool)) writer.WriteBooleanValue((bool)value);
            else if (type == typeof(char)) writer.WriteNumberValue((char)value);
            else if (type == typeof(float)) writer.WriteNumberValue((float)value);
            else if (type == typeof(double)) writer.WriteNumberValue((double)value);
            else if (type == typeof(ulong)) writer.WriteNumberValue((ulong)value);
            else if (IsSimple(type)) writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else if (ElementType(type) != null)
            {
                Type elementType = ElementType(type);
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value) WriteValue(writer, elementType, item, depth);
                }
                writer.WriteEndArray();
            }
            else WriteObject(writer, value ?? NewInstance(type), depth + 1);
        }
    }
}
