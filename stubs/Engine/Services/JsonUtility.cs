// Stand-in for the Unity engine's JsonUtility (not the real engine): the serializer's rules, on Newtonsoft.Json's reader and writer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Fields only: public ones and [SerializeField] private ones, not static, readonly or [NonSerialized];
    /// of primitive, enum (as its number), string, engine struct, [Serializable] class/struct, or an array/List of those.
    /// Null strings are written as "", null lists as [], null classes as a default instance.
    /// </summary>
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                WriteObject(writer, obj, 0);
            }
            return text.ToString();
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return default(T);
            }
            if (typeof(Object).IsAssignableFrom(typeof(T)))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + ".'");
            }
            JObject source = Parse(json);
            object target = New(typeof(T));
            Populate(target, source);
            return (T)target;
        }

        static JObject Parse(string json)
        {
            JToken token;
            try
            {
                JsonTextReader reader = new JsonTextReader(new StringReader(json));
                reader.DateParseHandling = DateParseHandling.None;
                token = JToken.ReadFrom(reader);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            if (!(token is JObject))
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            return (JObject)token;
        }

        static object New(Type type)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>The serialized fields of a type, base class fields first.</summary>
        static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            if (type.BaseType != null && type.BaseType != typeof(object) && type.BaseType != typeof(ValueType))
            {
                fields.AddRange(Fields(type.BaseType));
            }
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || !Supported(field.FieldType, true))
                {
                    continue;
                }
                if (field.IsPublic || HasAttribute(field, "SerializeField"))
                {
                    fields.Add(field);
                }
            }
            return fields;
        }

        static bool HasAttribute(FieldInfo field, string name)
        {
            foreach (object attribute in field.GetCustomAttributes(true))
            {
                // Any attribute whose class is named SerializeField counts here, from any
                // namespace; Unity honours only its own UnityEngine.SerializeField.
                if (attribute.GetType().Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The element type of an array or List, or null.</summary>
        static Type Element(Type type)
        {
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                return type.GetElementType();
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        static bool Supported(Type type, bool allowList)
        {
            if (type.IsPrimitive)
            {
                return type != typeof(IntPtr) && type != typeof(UIntPtr);
            }
            if (type == typeof(string) || type.IsEnum)
            {
                return true;
            }
            Type element = Element(type);
            if (element != null)
            {
                return allowList && Supported(element, false);
            }
            if (type.IsArray || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters || typeof(Object).IsAssignableFrom(type)
                || (type.Namespace ?? string.Empty).StartsWith("System", StringComparison.Ordinal))
            {
                return false;
            }
            // The engine's own structs (Vector3, Color, Rect...) and [Serializable] classes and structs.
            return type.IsDefined(typeof(SerializableAttribute), false) || (type.IsValueType && type.Namespace == "UnityEngine");
        }

        static void WriteObject(JsonWriter writer, object obj, int depth)
        {
            writer.WriteStartObject();
            if (depth <= MaxDepth)
            {
                foreach (FieldInfo field in Fields(obj.GetType()))
                {
                    writer.WritePropertyName(field.Name);
                    WriteValue(writer, field.GetValue(obj), field.FieldType, depth);
                }
            }
            writer.WriteEndObject();
        }

        static void WriteValue(JsonWriter writer, object value, Type type, int depth)
        {
            if (type == typeof(string))
            {
                writer.WriteValue((string)value ?? string.Empty);
            }
            else if (type.IsEnum)
            {
                writer.WriteValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (type.IsPrimitive)
            {
                writer.WriteValue(value);
            }
            else if (Element(type) != null)
            {
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        WriteValue(writer, item, Element(type), depth);
                    }
                }
                writer.WriteEndArray();
            }
            else
            {
                WriteObject(writer, value ?? New(type), depth + 1);
            }
        }

        static void Populate(object target, JObject source)
        {
            foreach (FieldInfo field in Fields(target.GetType()))
            {
                JToken token;
                if (source.TryGetValue(field.Name, out token))
                {
                    field.SetValue(target, ReadValue(token, field.FieldType, field.GetValue(target)));
                }
            }
        }

        /// <summary>The value a JSON token gives a field of this type; a token of the wrong kind keeps the current value.</summary>
        static object ReadValue(JToken token, Type type, object current)
        {
            try
            {
                if (type == typeof(string))
                {
                    return token.Type == JTokenType.Null ? current : token.Value<string>();
                }
                if (type.IsEnum)
                {
                    return token.Type == JTokenType.Integer ? Enum.ToObject(type, token.Value<long>()) : current;
                }
                if (type.IsPrimitive)
                {
                    return token is JValue && token.Type != JTokenType.Null ? token.ToObject(type) : current;
                }
                Type element = Element(type);
                if (element != null)
                {
                    if (!(token is JArray))
                    {
                        return current;
                    }
                    IList list = type.IsArray ? (IList)Array.CreateInstance(element, ((JArray)token).Count) : (IList)New(type);
                    int i = 0;
                    foreach (JToken item in token)
                    {
                        object value = ReadValue(item, element, New(element));
                        if (type.IsArray)
                        {
                            list[i++] = value;
                        }
                        else
                        {
                            list.Add(value);
                        }
                    }
                    return list;
                }
                if (!(token is JObject))
                {
                    return current;
                }
                object result = current ?? New(type);
                Populate(result, (JObject)token);
                return result;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                return current;
            }
        }
    }
}
